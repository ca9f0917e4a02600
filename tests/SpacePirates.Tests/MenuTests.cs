/*
 * Tests Menu's pad handling with hand-built GamePadState values instead of a real controller. Each
 * test builds the four-tile main menu with tile 1 disabled. Press sends one state followed by a
 * neutral one, so every Press is a single press and release. The tests check that moving skips
 * disabled tiles and stops at both ends, that a held stick moves only once, that the first
 * controller to press owns the menu, and how selecting starts and finishes closing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpacePirates;
using Xunit;

public class MenuTests
{
    static readonly GamePadState None = new GamePadState();
    /// <summary>
    /// The arguments are left stick, right stick, both triggers and buttons. Right and Left push
    /// the left stick fully, which matches NavigateNext and NavigatePrev.
    /// </summary>
    static readonly GamePadState Right = new GamePadState(new Vector2(1, 0), Vector2.Zero, 0f, 0f, new Buttons[0]);
    static readonly GamePadState Left = new GamePadState(new Vector2(-1, 0), Vector2.Zero, 0f, 0f, new Buttons[0]);
    static readonly GamePadState A = new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f, Buttons.A);

    // The main menu as Game1 builds it: New Game, Last Saved Game (disabled), Instructions, Quit.
    static Menu MainMenu()
    {
        Menu menu = new Menu();
        menu.NavigateBack = Buttons.B;
        menu.NavigateSelect = Buttons.A;
        menu.NavigateNext = Buttons.LeftThumbstickRight;
        menu.NavigatePrev = Buttons.LeftThumbstickLeft;
        for (int i = 0; i < 4; i++)
        {
            MenuTile tile = new MenuTile();
            tile.Enabled = i != 1;
            menu.Tiles.Add(tile);
        }
        menu.Open = true;
        return menu;
    }

    static void Press(Menu menu, PlayerIndex player, GamePadState state)
    {
        menu.HandleInput(player, state);
        // The neutral state releases the input; without it, the next identical state counts as a
        // hold and does not move (see HoldingMovesOnce).
        menu.HandleInput(player, None);
    }

    [Fact]
    public void NextSkipsDisabledTileAndStopsAtTheEnd()
    {
        Menu menu = MainMenu();
        // From tile 0, Right skips disabled tile 1 and lands on 2. Two more presses reach 3 and
        // stay there. Three Lefts go 2, then 0 by skipping 1, then stay at 0.
        Press(menu, PlayerIndex.One, Right);
        Assert.Equal(2, menu.CurrentItem);
        Press(menu, PlayerIndex.One, Right);
        Press(menu, PlayerIndex.One, Right);
        Assert.Equal(3, menu.CurrentItem);
        Press(menu, PlayerIndex.One, Left);
        Press(menu, PlayerIndex.One, Left);
        Press(menu, PlayerIndex.One, Left);
        Assert.Equal(0, menu.CurrentItem);

        menu.Tiles[1].Enabled = true;
        Press(menu, PlayerIndex.One, Right);
        Assert.Equal(1, menu.CurrentItem);
    }

    [Fact]
    public void HoldingMovesOnce()
    {
        Menu menu = MainMenu();
        menu.Tiles[1].Enabled = true;
        menu.HandleInput(PlayerIndex.One, Right);
        menu.HandleInput(PlayerIndex.One, Right);
        // The second call repeats the same held state with no release in between, so the selection
        // stays on 1.
        Assert.Equal(1, menu.CurrentItem);
    }

    [Fact]
    public void FirstControllerToPressDrivesTheMenu()
    {
        Menu menu = MainMenu();
        Press(menu, PlayerIndex.Three, Right);
        Assert.True(menu.PlayerFound);
        Assert.Equal(PlayerIndex.Three, menu.ActivePlayer);
        // Player Three's first press has already moved the menu from 0 to 2. Player One's press is
        // ignored, so the menu stays on 2.
        Press(menu, PlayerIndex.One, Right);
        Assert.Equal(2, menu.CurrentItem);
    }

    [Fact]
    public void SelectClosesOnlyOnAnEnabledTile()
    {
        Menu menu = MainMenu();
        menu.CurrentItem = 1;
        Press(menu, PlayerIndex.One, A);
        Assert.False(menu.Closing);

        menu.CurrentItem = 2;
        Press(menu, PlayerIndex.One, A);
        // Selecting an enabled tile starts closing and clears Open. A Left pressed while closing
        // no longer moves the selection.
        Assert.True(menu.Closing);
        Assert.False(menu.Open);
        Press(menu, PlayerIndex.One, Left);
        Assert.Equal(2, menu.CurrentItem);

        // One second of Update finishes the close: Closed becomes true and Closing false.
        menu.Update(TimeSpan.FromSeconds(1));
        Assert.True(menu.Closed);
        Assert.False(menu.Closing);
    }
}
