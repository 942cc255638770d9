/*
 * Checks the board rules end to end. Each test builds a board from rows of letter codes with
 * SceneTest.Play and feeds it pointer commands such as "down column row", "move column row" and
 * "up". It then reads cube heights and scales, the board string, the level's move count and
 * pressed buttons, or the captured log. Cubes are addressed as Cubes[column, row], so "down 1 0"
 * touches the second cube of the first row. Animations advance only through Host.Frame, directly
 * or via Frames, so tests step time before reading a settled height or scale.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests : SceneTest
{
    /// <summary>
    /// Reads localPosition.y, which the asserts compare against the resting 0, raised 0.75, pressed
    /// 0.5 and locked -0.5.
    /// </summary>
    static float Y(Game game, int column, int row)
    {
        return game.Cubes[column, row].transform.localPosition.y;
    }

    [Fact]
    public void BoardStartFindsNeighboursRaisesButtonsAndLowersLockedCubes()
    {
        // Row 0 is "R+ G" and row 1 is "B- R", so the + cube at [0,0] stands at 0.75, the - cube
        // at [0,1] at -0.5 and the plain [1,0] at 0.
        Game game = Play("R+ G/B- R");
        Cube[,] cubes = game.Cubes;
        Assert.Same(cubes[1, 0], cubes[0, 0].GetNeighbor(CubeTriggerDirection.RIGHT));
        Assert.Same(cubes[0, 1], cubes[0, 0].GetNeighbor(CubeTriggerDirection.DOWN));
        Assert.Same(cubes[1, 0], cubes[1, 1].GetNeighbor(CubeTriggerDirection.UP));
        Assert.Same(cubes[0, 1], cubes[1, 1].GetNeighbor(CubeTriggerDirection.LEFT));
        // The top-left cube has nothing above it, so its UP neighbour is null rather than a
        // wrapped-around cube.
        Assert.Null(cubes[0, 0].GetNeighbor(CubeTriggerDirection.UP));
        Assert.Equal(0.75, Y(game, 0, 0), 3);
        Assert.Equal(-0.5, Y(game, 0, 1), 3);
        Assert.Equal(0, Y(game, 1, 0), 3);
        Assert.Equal("R+ G/B- R", Board(game));
    }

    [Fact]
    public void SlidePoursTheNeighboursColourBackAlongTheRowAndItsRuns()
    {
        // Dragging from [1,1] onto the G at [2,1] turns rows 0 and 1 fully G, leaves the B row as
        // it was, and counts as one move.
        Game game = Play("R R G/R R G/B B G", "down 1 1", "move 2 1", "up");
        Assert.Equal("G G G/G G G/B B G", Board(game));
        Assert.Equal(1, game.Level.UserMoves);
    }

    [Fact]
    public void SlideOntoTheSameColourDoesNothingAndAJumpIsWalkedCubeByCube()
    {
        Game game = Play("R R G", "down 0 0", "move 1 0", "up");
        Assert.Equal("R R G", Board(game));
        Assert.Equal(0, game.Level.UserMoves);

        // Jumping straight from [0,0] to [2,0] still pours G over both R cubes and counts one
        // move.
        game = Play("R R G", "down 0 0", "move 2 0", "up");
        Assert.Equal("G G G", Board(game));
        Assert.Equal(1, game.Level.UserMoves);
    }

    [Fact]
    public void SlideIntoALockedCubeBouncesItsArea()
    {
        Game game = Play("R G- G-", "down 0 0", "move 1 0");
        // While the pointer is still down, both cubes of the - pair sink below their locked height
        // of -0.5.
        Assert.True(Y(game, 1, 0) < -0.5f);
        Assert.True(Y(game, 2, 0) < -0.5f);
        game.Command("up");
        Assert.Equal("R G- G-", Board(game));
        Assert.Equal(0, game.Level.UserMoves);
    }

    [Fact]
    public void ButtonLowersItsClusterAndFloodsItsColourOnRelease()
    {
        // Pressing [1,0] lowers both cubes of the + pair from 0.75 to 0.5. On release their R
        // covers every B, costs one move, and only the pressed cube's name is recorded.
        Game game = Play("B R+ R+ B/B B B B", "down 1 0");
        Assert.Equal(0.5, Y(game, 1, 0), 3);
        Assert.Equal(0.5, Y(game, 2, 0), 3);
        game.Command("up");
        Assert.Equal("R R R R/R R R R", Board(game));
        Assert.Equal(1, game.Level.UserMoves);
        Assert.Equal(new[] { "Cube_1_0" }, game.Level.ButtonsPressed);
    }

    [Fact]
    public void FingerSlidOffAPressedButtonRaisesItBack()
    {
        // Moving off the pair to [0,0] puts both cubes back to 0.75, and the release then changes
        // nothing.
        Game game = Play("B R+ R+ B", "down 1 0", "move 0 0");
        Assert.Equal(0.75, Y(game, 1, 0), 3);
        Assert.Equal(0.75, Y(game, 2, 0), 3);
        game.Command("up");
        Assert.Equal("B R+ R+ B", Board(game));
        Assert.Equal(0, game.Level.UserMoves);

        // Sliding on to another cube of the cluster presses it again.
        game = Play("B R+ R+ B", "down 1 0", "move 2 0");
        // Moving within the pair keeps it pressed, so the release floods R over the whole row.
        Assert.Equal(0.5, Y(game, 1, 0), 3);
        game.Command("up");
        Assert.Equal("R R R R", Board(game));
    }

    [Fact]
    public void LockedAreaBouncesWhenTouchedAndOpensOnceItsNeighboursShowItsColour()
    {
        Game game = Play("R G- G-/R G G", "down 1 0");
        Assert.True(Y(game, 1, 0) < -0.5f);
        Assert.True(Y(game, 2, 0) < -0.5f);
        game.Command("up");
        Assert.Equal("R G- G-/R G G", Board(game));

        // Sliding row 1's R onto G turns every cube G, including the locked pair's neighbours. The
        // pair then loses its - suffix, and [2,0] rises back to 0.
        game.Command("down 0 1");
        game.Command("move 1 1");
        game.Command("up");
        Assert.Equal("G G G/G G G", Board(game));
        Assert.Equal(0, Y(game, 2, 0), 3);
    }

    [Fact]
    public void HintLetsOnlyTheButtonClusterHoldingItBePressed()
    {
        Game game = Play("R+ R+ B+/G G G");
        // The hint is stopped in finally so that it ends even when an assertion throws.
        game.Cubes[0, 0].StartHint(CubeTriggerDirection.ANY);
        try {
            // [2,0] is a lone + cube outside the hinted cluster: it stays at 0.75, and its release
            // counts no move.
            game.Command("down 2 0");
            Assert.Equal(0.75, Y(game, 2, 0), 3);
            game.Command("up");
            Assert.Equal(0, game.Level.UserMoves);

            // [1,0] shares a cluster with the hinted [0,0], so [0,0] drops to 0.5 as well and the
            // release counts one move.
            game.Command("down 1 0");
            Assert.Equal(0.5, Y(game, 0, 0), 3);
            game.Command("up");
            Assert.Equal(1, game.Level.UserMoves);
        } finally {
            game.Cubes[0, 0].StopHint();
        }
    }

    [Fact]
    public void RestoreColorPutsBackTheLoadedColoursAndFunctions()
    {
        // The slide makes row 0 all G, then the B+ press floods B over every cube and no + cube
        // remains.
        Game game = Play("R R G/B+ B+ G", "down 1 0", "move 2 0", "up", "down 0 1", "up");
        Assert.Equal("B B B/B B B", Board(game));
        foreach (Cube cube in game.Cubes) {
            cube.RestoreColor(0);
        }
        // RestoreColor starts an animation, so two seconds of frames are run before the board is
        // read.
        Frames(2);
        Assert.Equal("R R G/B+ B+ G", Board(game));

        // A hidden board comes back at its size.
        game.Cubes[0, 0].ShowHideAnimation(0, 0);
        Frames(2);
        foreach (Cube cube in game.Cubes) {
            cube.RestoreColor(0);
        }
        Frames(2);
        Assert.All(game.Cubes.Cast<Cube>(), cube => Assert.Equal(1, cube.transform.localScale.x, 3));
    }

    [Fact]
    public void HideAnimationHidesTheWholeBoardInAWave()
    {
        Game game = Play("R G B/G B R/B R G");
        // The wave starts at the centre: after 0.1 s only [1,1] has begun shrinking, while the
        // corner [0,0] is still at full scale.
        game.Cubes[1, 1].ShowHideAnimation(0, 4);
        Frames(0.1f);
        Assert.True(game.Cubes[1, 1].transform.localScale.x < 1);
        Assert.Equal(1, game.Cubes[0, 0].transform.localScale.x);
        Frames(2);
        Assert.All(game.Cubes.Cast<Cube>(), cube => Assert.True(cube.transform.localScale.magnitude < 1e-4f));
    }

    [Fact]
    public void TriggerAnimationRaisesThenLowersAndListenersFireOnce()
    {
        Game game = Play("R G B");
        Cube cube = game.Cubes[0, 0];
        // Hiding straight after showing still lets the cube reach 0.5 before it settles back to 0
        // within 50 frames.
        cube.ShowTriggerAnimation();
        cube.HideTriggerAnimation();
        float highest = 0;
        for (int frame = 0; frame < 50; frame++) {
            Host.Frame();
            highest = System.Math.Max(highest, cube.transform.localPosition.y);
        }
        Assert.Equal(0.5, highest, 3);
        Assert.Equal(0, cube.transform.localPosition.y, 3);

        int fired = 0;
        // The listener is on [0,0]. The first slide starts there and fires it once. The second
        // slide starts at [1,0] and leaves the count at 1, even though [0,0] turns B.
        cube.AddOnTriggerListener(() => fired++);
        game.Command("down 0 0");
        game.Command("move 1 0");
        game.Command("up");
        Assert.Equal(1, fired);
        game.Command("down 1 0");
        game.Command("move 2 0");
        game.Command("up");
        Assert.Equal("B B B", Board(game));
        Assert.Equal(1, fired);
    }

    [Fact]
    public void LevelSaysItIsCompleteOnceWhenTheBoardShowsOneColour()
    {
        Game game = Play("R G B", "down 0 0", "move 1 0", "up");
        // After one slide the board is "G G B", not one colour, so no completion line is written
        // yet.
        Assert.DoesNotContain("Level complete", log.ToString());
        game.Command("down 1 0");
        game.Command("move 2 0");
        game.Command("up");
        Assert.Single(log.ToString().Split('\n'), line => line.Contains("Level complete in 2 moves"));

        // The released button settles with a flip that keeps its colour, after the board is done.
        Play("G B+", "down 1 0", "up");
        // The log still holds the first game's two-move line, so the check matches the one-move
        // text exactly once.
        Assert.Single(log.ToString().Split('\n'), line => line.Contains("Level complete in 1 moves"));
    }
}
