using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpacePirates;
using Xunit;

public class HudTests
{
    // A radar camera 500 units behind the player, looking at it, with a 45 degree view.
    static Scanner RadarAt500()
    {
        var scanner = new Scanner();
        scanner.PlayerPosition = Vector3.Zero;
        scanner.RadarRange = 1000;
        scanner.RadarView = Matrix.CreateLookAt(new Vector3(0, 0, 500), Vector3.Zero, Vector3.Up);
        scanner.RadarProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 1, 10000);
        scanner.ScannerView = scanner.RadarView;
        scanner.ScannerProjection = scanner.RadarProjection;
        scanner.ScreenViewport = new Viewport(0, 0, 800, 600);
        return scanner;
    }

    static ScannerBody Body(Scanner scanner, float x, float y, float z)
    {
        var body = new ScannerBody { RealPosition = new Vector3(x, y, z), Class = 1, Name = "B" };
        scanner.Bodies.Add(body);
        return body;
    }

    [Fact]
    public void ScannerMapsBodiesAroundThePlayerAndCutsOffThoseOutOfRange()
    {
        var scanner = RadarAt500();
        var centre = Body(scanner, 0, 0, 0);
        var right = Body(scanner, 100, 0, 0);
        var above = Body(scanner, 0, 100, 0);
        var far = Body(scanner, 1500, 0, 0);
        var behind = Body(scanner, 0, 0, 900);

        scanner.Update();

        // The player sits at the radar's centre; +x is right, +y is up (drawn towards the top).
        Assert.Equal(Vector2.Zero, centre.RadarPosition);
        float expected = 100 / (500 * (float)Math.Tan(MathHelper.PiOver4 / 2));
        Assert.Equal(expected, right.RadarPosition.X, 3);
        Assert.Equal(0, right.RadarPosition.Y, 3);
        Assert.Equal(-expected, above.RadarPosition.Y, 3);
        // Beyond the edge of the view a body is held on the edge.
        Assert.Equal(1, far.RadarPosition.X, 3);

        // Range cut-off: RadarRange 1000 keeps the near bodies and drops the far one.
        Assert.True(right.InRange);
        Assert.False(far.InRange);
        Assert.Equal(1500, far.Range, 1);
        Assert.DoesNotContain(far, scanner.InRangeBodies());
        Assert.Equal(4, scanner.InRangeBodies().Count);

        // On screen through the flight camera: the centre of the viewport; behind it, off screen.
        Assert.Equal(new Vector2(400, 300), centre.ScreenPosition);
        Assert.True(centre.OnScreen);
        Assert.False(behind.OnScreen);
    }

    [Fact]
    public void FlashMessageShowsWhileHeldThenFadesAndExpires()
    {
        var birth = new DateTime(2020, 1, 1, 12, 0, 0);
        var pop = new FlashMessage { Message = "Game saved.", Birth = birth, phase = -1 };
        Assert.Equal(0, pop.Opacity);
        Assert.False(pop.Expired);

        pop.phase = 1; pop.AnimCoEff = 0.5f;               // growing: half faded in, no text yet
        Assert.Equal(0.5f, pop.Opacity, 3);
        Assert.False(pop.TextVisible(birth));

        pop.phase = 2; pop.AnimCoEff = 0.2f;               // held: text steady for the first half
        Assert.Equal(1, pop.Opacity);
        Assert.True(pop.TextVisible(birth.AddMilliseconds(FlashMessage.FlashPeriod)));
        pop.AnimCoEff = 0.8f;                              // then it flashes
        Assert.True(pop.TextVisible(birth));
        Assert.False(pop.TextVisible(birth.AddMilliseconds(FlashMessage.FlashPeriod)));

        pop.phase = 3; pop.AnimCoEff = 0.25f;              // shrinking
        Assert.Equal(0.75f, pop.Opacity, 3);
        Assert.False(pop.TextVisible(birth));

        pop.phase = 4;
        Assert.True(pop.Expired);
        Assert.Equal(0, pop.Opacity);
    }
}
