/*
 * Turns keyboard and mouse input into instrument key presses and draws every key scaled and offset
 * on screen. Each update compares the current keyboard and mouse states with the ones stored last
 * frame. Held inputs call KeyOn every frame, which InstrumentKey ignores while the key is already
 * pressed, and inputs released since last frame call KeyOff. Drawing uses the same scale and
 * offset that the mouse position is mapped back through for HitTest.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace KeyboardInstrument
{
  public class KeyboardConsole : DrawableGameComponent
  {
    public KeyboardConsole(Game game, ContentManager content, Instrument instrument) 
      : base(game)
    {
      this.content = content;
      this.instrument = instrument;
    }

    protected override void LoadContent()
    {
      this.sprites = new SpriteBatch(this.GraphicsDevice);
      this.texture = this.content.Load<Texture2D>("content/texture/KeyboardInstrument");

      base.LoadContent();
    }

    /// <summary>
    /// Each computer key maps to a fixed instrument key index from 44 to 60; for example, A plays
    /// key 44, which is octave 3, note 8.
    /// </summary>
    private static readonly KeyValuePair<Keys, int>[] assigns = new KeyValuePair<Keys, int>[]
      {
        new KeyValuePair<Keys, int>(Keys.A, 44), 
        new KeyValuePair<Keys, int>(Keys.Z, 45), 
        new KeyValuePair<Keys, int>(Keys.S, 46), 
        new KeyValuePair<Keys, int>(Keys.X, 47), 
        new KeyValuePair<Keys, int>(Keys.C, 48), 
        new KeyValuePair<Keys, int>(Keys.F, 49), 
        new KeyValuePair<Keys, int>(Keys.V, 50), 
        new KeyValuePair<Keys, int>(Keys.G, 51), 
        new KeyValuePair<Keys, int>(Keys.B, 52), 
        new KeyValuePair<Keys, int>(Keys.N, 53), 
        new KeyValuePair<Keys, int>(Keys.J, 54), 
        new KeyValuePair<Keys, int>(Keys.M, 55), 
        new KeyValuePair<Keys, int>(Keys.K, 56), 
        new KeyValuePair<Keys, int>(Keys.OemComma, 57), 
        new KeyValuePair<Keys, int>(Keys.L, 58), 
        new KeyValuePair<Keys, int>(Keys.OemPeriod, 59), 
        new KeyValuePair<Keys, int>(Keys.OemQuestion, 60)
      };

    public override void Update(GameTime gameTime)
    {
      KeyboardState old = this.keyboardState;
      this.keyboardState = Keyboard.GetState();

      MouseState oldMouse = this.mouseState;
      this.mouseState = Mouse.GetState();

      for (int key = 0; key < assigns.Length; key++)
      {
        KeyValuePair<Keys, int> pair = assigns[key];
        if (this.keyboardState.IsKeyDown(pair.Key))
        {
          this.instrument.KeyOn(pair.Value);
        }
        else 
        if (old.IsKeyDown(pair.Key))
        {
          this.instrument.KeyOff(pair.Value);
        }
      }

      // The previous hover is kept because a mouse release, or a move to another key, must turn
      // off the key that was under the cursor last frame, not the current one.
      int old_hoveringKey = this.hoveringKey;

      // This undoes the Draw transform; with the defaults, mouse (0, 220) becomes (300, 20) before
      // HitTest divides by 0.25.
      this.hoveringKey = this.instrument.HitTest(this.mouseState.X - this.positionOffset.X, this.mouseState.Y - this.positionOffset.Y, this.scale);
      if (this.mouseState.LeftButton == ButtonState.Pressed)
      {
        this.instrument.KeyOn(this.hoveringKey);
      }
      else 
      if (oldMouse.LeftButton == ButtonState.Pressed)
      {
        this.instrument.KeyOff(old_hoveringKey);
      }

      // Dragging with the button held from one key onto another releases the old key while the new
      // one is pressed.
      if (old_hoveringKey != this.hoveringKey)
      {
        this.instrument.KeyOff(old_hoveringKey);
      }

      base.Update(gameTime);
    }

    private int hoveringKey;
    private KeyboardState keyboardState;
    private MouseState mouseState;

    private Vector2 positionOffset = new Vector2(-300f, 200f);
    public Vector2 PositionOffset
    {
      get
      {
        return this.positionOffset;
      }
      set
      {
        this.positionOffset = value;
      }
    }

    private float scale = 0.25f;
    public float Scale
    {
      get
      {
        return this.scale;
      }
      set
      {
        this.scale = value;
      }
    }
    
    public override void Draw(GameTime gameTime)
    {
      sprites.Begin();

      for (int k = this.instrument.MinimumKey; k < this.instrument.MaximumKey; k++)
      {
        InstrumentKey key = this.instrument[k];

        // Key positions are in unscaled texture units, so they are scaled and then shifted; the
        // sprite itself is scaled by the same factor.
        Vector2 p = key.Position * this.scale + this.positionOffset;

        // Pressed keys are tinted red, and released keys are drawn untinted.
        this.sprites.Draw(this.texture, p, key.SourceRectangle, colors[key.Pressed ? 1 : 0], 0, Vector2.Zero, this.scale, SpriteEffects.None, 1f);
      }

      sprites.End();

      base.Draw(gameTime);
    }

    private readonly ContentManager content;
    private readonly Instrument instrument;

    private static readonly Color[] colors = new Color[]
      {
        Color.White, 
        Color.Red
      };

    private SpriteBatch sprites;
    private Texture2D texture;
  }
}
