// Stand-in for the GameCircle leaderboard service: keeps each leaderboard's scores in memory, and
// its overlay prints them, best first.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameCircle {
  internal static Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

  public static void submitScore(string leaderboardId, long score) {
    if (!scores.ContainsKey(leaderboardId)) scores[leaderboardId] = new List<long>();
    scores[leaderboardId].Add(score);
  }

  public static void showLeaderboardsOverlay() {
    Engine.Print("leaderboards: " + (scores.Count == 0 ? "no scores" :
      string.Join("; ", scores.Select(board => board.Key + " " + string.Join(", ", board.Value.OrderByDescending(s => s))))));
  }
}
