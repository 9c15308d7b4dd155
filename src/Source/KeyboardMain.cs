/*
 * Sets up the game with a graphics device manager, a content manager and the audio, instrument and
 * console components. The components are added in that order because the instrument takes the
 * audio component and the console takes the instrument.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace KeyboardInstrument
{
  public class KeyboardInstrumentGame : Game
  {
    public KeyboardInstrumentGame()
    {
      this.graphics = new GraphicsDeviceManager(this);
      this.content = new ContentManager(this.Services);

      this.Components.Add(this.audio = new Audio(this));
      // The Instrument constructor also adds its 96 key components to this collection.
      this.Components.Add(this.instrument = new Instrument(this, this.audio));
      this.Components.Add(new KeyboardConsole(this, this.content, this.instrument));

      this.IsMouseVisible = true;
    }

    private readonly Audio audio;
    private readonly Instrument instrument;

    private readonly GraphicsDeviceManager graphics;
    private readonly ContentManager content;

    protected override void UnloadContent()
    {
      // Releases the texture that KeyboardConsole loaded through this manager.
      this.content.Unload();
    }

    protected override void Update(GameTime gameTime)
    {
      // Pressing Back on the first gamepad ends the game.
      if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
      {
        this.Exit();
      }

      base.Update(gameTime);
    }

    protected override void Draw(GameTime gameTime)
    {
      graphics.GraphicsDevice.Clear(Color.RosyBrown);
      base.Draw(gameTime);
    }
  }

  static class Program
  {
    static void Main(string[] args)
    {
      // The using block disposes of the game once Run returns.
      using (KeyboardInstrumentGame game = new KeyboardInstrumentGame())
      {
        game.Run();
      }
    }
  }
}
