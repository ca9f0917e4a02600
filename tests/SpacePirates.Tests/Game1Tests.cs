using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SpacePirates;
using Xunit;

public class Game1Tests
{
    static aiPlayer Ship(string name)
    {
        aiPlayer ship = new aiPlayer();
        ship.Name = name;
        return ship;
    }

    [Fact]
    public void EscortFindsItsGuardedShipByNameAcrossIndexShiftsUntilItIsGone()
    {
        // Constructing Game1 needs a window; EnemyNamed only reads Enemies.
        Game1 game = (Game1)RuntimeHelpers.GetUninitializedObject(typeof(Game1));
        GC.SuppressFinalize(game);
        aiPlayer trader = Ship("KX7ZQ2M");
        aiPlayer target = Ship("AB3CDE9");
        aiPlayer escort = Ship("AB3CDE9-0");
        game.Enemies = new List<aiPlayer> { trader, target, escort };

        // The escort looks up its charge as Game1.UpdateEverythingElse.cs does, by the first seven characters.
        string charge = escort.Name.Substring(0, 7);
        Assert.Equal(1, game.EnemyNamed(charge));
        Assert.Equal(2, game.EnemyNamed("AB3CDE9-0"));

        game.Enemies.Remove(trader);
        Assert.Equal(0, game.EnemyNamed(charge));

        game.Enemies.Remove(target);
        Assert.Equal(-1, game.EnemyNamed(charge));
    }
}
