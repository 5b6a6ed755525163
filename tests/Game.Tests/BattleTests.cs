namespace Game.Tests { public class BattleEmpty { [Xunit.Fact] public void Nothing() { } } }
