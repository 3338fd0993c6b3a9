// The start: builds the scene, then reads commands from standard input, one a line, until it ends,
// and prints the screen after each.
using System;

public static class Program {
  public static void Main() {
    Game game = new Game();
    string line;
    while ((line = Console.ReadLine()) != null) Console.Write(game.Run(line));
  }
}
