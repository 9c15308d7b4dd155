/*
 * Holds one key's drawing data and its sound. A press starts a fresh cue at full volume, and every
 * update lowers the volume, faster once the key is released. When the volume falls below zero, the
 * cue is stopped and dropped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
namespace KeyboardInstrument
{
  public class InstrumentKey : GameComponent
  {
    public InstrumentKey(Game game, Instrument instrument, string cueName, Vector2 position, Rectangle sourceRectangle)
      : base(game)
    {
      this.instrument = instrument;
      this.cueName = cueName;
      this.position = position;
      this.sourceRectangle = sourceRectangle;
    }

    public Cue Cue
    {
      get
      {
        return this.cue;
      }
    }

    public bool Pressed
    {
      get
      {
        return this.pressed;
      }
    }

    public Vector2 Position
    {
      get
      {
        return this.position;
      }
    }

    public Rectangle SourceRectangle
    {
      get
      {
        return this.sourceRectangle;
      }
    }

    public void Press()
    {
      // KeyboardConsole calls KeyOn every frame a key is held, so repeats are ignored until
      // Release, and a missing cue still leaves the key pressed.
      if (this.pressed)
      {
        return;
      }
      this.pressed = true;

      this.volume = 1;
      this.cue = this.instrument.Audio[cueName];
      if (null == this.cue)
      {
        return;
      }

      try
      {
        this.cue.Play();
      }
      catch
      {
      }
    }

    public void Release()
    {
      this.pressed = false;
    }

    public override void Update(GameTime gameTime)
    {
      // From full volume, a released key fades out in about 100 updates and a held one in about
      // 167.
      if (!this.pressed)
      {
        this.volume -= 0.010f;
      }
      else 
      {
        this.volume -= 0.006f;
      }

      // Idle keys with no cue also pass here on each update, so the clamp keeps the volume from
      // sinking without bound.
      if (this.volume < 0)
      {
        this.volume = 0;
        if (null != this.cue)
        {
          this.cue.Stop(AudioStopOptions.AsAuthored);
          this.cue = null;
        }
      }

      if (null != this.cue)
      {
        this.cue.SetVariable("Volume", this.volume);
      }

      base.Update(gameTime);
    }
    
    private readonly Vector2 position;
    private readonly Rectangle sourceRectangle;

    private readonly string cueName;
    private readonly Instrument instrument;

    private bool pressed;
    private float volume;
    
    private Cue cue;
  }
}
