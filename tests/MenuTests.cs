using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests {

  [Fact]
  public void StartUpShowsTheMainMenuAloneWithNothingFalling() {
    Player player = new Player();
    string screen = player.Do("wait 2");
    Assert.Contains("shows main menu (alpha 1.00), pause button\n", screen);
    Assert.Contains("word s h a p e t r i x\n", screen);
    Assert.DoesNotContain("falling", screen);
    Assert.DoesNotContain("next", screen);
    Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(Block)));
  }
}
