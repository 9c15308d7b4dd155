/*
 * Tests a MonoGame keyboard instrument by driving one shared game instance by hand. Each test
 * calls RunOneFrame and then reads pixels back from the back buffer to check the drawing. The
 * tests cover pressing and releasing keys, hit testing, how many frames a note takes to fade,
 * moving and zooming the keyboard, and a cue name the audio cannot find. The assembly attribute
 * stops the tests from running in parallel, because they all change the same game.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KeyboardInstrument.Tests
{
  // MonoGame runs one game at a time, and disposing a game shuts the sound system down: the tests share one.
  public class GameFixture : IDisposable
  {
    public readonly KeyboardInstrumentGame Game = new KeyboardInstrumentGame();

    public GameFixture()
    {
      // With the fixed time step off, each RunOneFrame runs one update and draw right away instead
      // of waiting for the target frame time.
      this.Game.IsFixedTimeStep = false;
      // Running one frame here sets the game up before any test looks up its components.
      this.Game.RunOneFrame();
    }

    public void Dispose()
    {
      this.Game.Dispose();
    }
  }

  public class GameTests : IClassFixture<GameFixture>
  {
    private readonly KeyboardInstrumentGame game;
    private readonly Instrument instrument;
    private readonly KeyboardConsole console;

    public GameTests(GameFixture fixture)
    {
      this.game = fixture.Game;
      // Single throws if there is no Instrument or more than one, so a wrong component list fails
      // here.
      this.instrument = this.game.Components.OfType<Instrument>().Single();
      this.console = this.game.Components.OfType<KeyboardConsole>().Single();
    }

    private Color Pixel(int x, int y)
    {
      Color[] pixel = new Color[1];
      // Reads one pixel of whatever the last RunOneFrame drew.
      this.game.GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), pixel, 0, 1);
      return pixel[0];
    }

    [Fact]
    public void StartDrawsTheKeyboardOnRosyBrown()
    {
      this.game.RunOneFrame();

      // At the default placement, (400, 100) shows the background and (400, 264) falls on a white
      // key.
      Assert.Equal(Color.RosyBrown, this.Pixel(400, 100));
      Assert.Equal(Color.White, this.Pixel(400, 264));
    }

    [Fact]
    public void KeyOnPlaysTheKeysCueAndDrawsItRed()
    {
      this.instrument.KeyOn(57);
      this.game.RunOneFrame();

      InstrumentKey key = this.instrument[57];
      Assert.True(key.Pressed);
      Assert.Equal("57", key.Cue.Name);
      Assert.True(key.Cue.IsPlaying);
      Assert.Equal(Color.Red, this.Pixel(500, 264));

      this.instrument.KeyOff(57);
      this.game.RunOneFrame();
      Assert.False(key.Pressed);
      Assert.Equal(Color.White, this.Pixel(500, 264));
    }

    [Fact]
    public void HitTestFindsTheKeyUnderThePoint()
    {
      // At scale 1, a point 672 units further right maps to the key 12 higher, for example key 1
      // to key 13. At scale 0.5 the coordinates are halved, so (40, 50) hits key 1. Points outside
      // the keyboard return -1.
      Assert.Equal(1, this.instrument.HitTest(80, 100, 1));
      Assert.Equal(0, this.instrument.HitTest(80, 400, 1));
      Assert.Equal(13, this.instrument.HitTest(80 + 672, 100, 1));
      Assert.Equal(1, this.instrument.HitTest(40, 50, 0.5f));
      Assert.Equal(-1, this.instrument.HitTest(-10, 100, 1));
      Assert.Equal(-1, this.instrument.HitTest(80, 600, 1));
      Assert.Equal(-1, this.instrument.HitTest(8 * 672 + 10, 100, 1));

      // Out-of-range key numbers are ignored, so no key is left pressed.
      this.instrument.KeyOn(-1);
      this.instrument.KeyOn(96);
      this.instrument.KeyOff(96);
      Assert.DoesNotContain(this.game.Components.OfType<InstrumentKey>(), key => key.Pressed);
    }

    private int FramesUntilTheCueIsDropped(InstrumentKey key)
    {
      Cue cue = key.Cue;
      int frames = 0;
      // The 1000-frame cap ends the loop if the cue is never dropped, and the assertion below then
      // fails.
      while (key.Cue != null && frames < 1000)
      {
        this.game.RunOneFrame();
        frames++;
      }
      Assert.Null(key.Cue);
      Assert.True(cue.IsStopped);
      return frames;
    }

    [Fact]
    public void ANoteFadesOutFasterOnceReleased()
    {
      this.instrument.KeyOn(60);
      int held = this.FramesUntilTheCueIsDropped(this.instrument[60]);
      // Releases key 60 so the tests that share the game find it up.
      this.instrument.KeyOff(60);

      this.instrument.KeyOn(59);
      this.instrument.KeyOff(59);
      int released = this.FramesUntilTheCueIsDropped(this.instrument[59]);

      // A held note takes about 165 frames to drop its cue, and a released one about 100.
      Assert.InRange(held, 160, 170);
      Assert.InRange(released, 95, 105);
    }

    [Fact]
    public void PlaceAndZoomMoveTheDrawingAndTheHitTest()
    {
      Vector2 offset = this.console.PositionOffset;
      float scale = this.console.Scale;
      this.console.PositionOffset = new Vector2(20, 40);
      this.console.Scale = 0.2f;
      // The finally block restores the placement and releases key 0, because every test uses the
      // same game.
      try
      {
        Mouse.SetPosition(25, 100);
        this.game.RunOneFrame();
        this.instrument.KeyOn(0);
        this.game.RunOneFrame();

        Assert.Equal(Color.Red, this.Pixel(25, 100));
        // At scale 0.2, (400, 100) now lies on a white key and (400, 264) lies below the keys.
        Assert.Equal(Color.White, this.Pixel(400, 100));
        Assert.Equal(Color.RosyBrown, this.Pixel(400, 264));

        // The pointer going from key 0 to key 3 lets key 0 go, only if the hit test follows the new placement.
        Mouse.SetPosition(60, 100);
        this.game.RunOneFrame();
        Assert.False(this.instrument[0].Pressed);
      }
      finally
      {
        this.instrument.KeyOff(0);
        this.console.PositionOffset = offset;
        this.console.Scale = scale;
      }
    }

    [Fact]
    public void AMissingCueIsNullAndItsKeyStillPresses()
    {
      Audio audio = this.game.Components.OfType<Audio>().Single();
      Assert.Null(audio["missing"]);

      // With an empty rectangle and a cue name the audio does not know, the key gets no cue, yet
      // Press and Update still mark it pressed.
      InstrumentKey key = new InstrumentKey(this.game, this.instrument, "missing", Vector2.Zero, Rectangle.Empty);
      key.Press();
      key.Update(new GameTime());
      Assert.True(key.Pressed);
      Assert.Null(key.Cue);
    }
  }
}
