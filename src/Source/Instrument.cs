/*
 * Builds a keyboard of eight octaves of twelve keys, each an InstrumentKey component with a screen
 * position, a texture source rectangle and a cue named after its index. HitTest maps an unscaled
 * point back to a key index through a per-octave column table. KeyOn and KeyOff pass the call to
 * the key after a range check, so the -1 that HitTest returns for a miss is ignored.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
namespace KeyboardInstrument
{
  public class Instrument : GameComponent
  {
    public const int KeysPerOctave = 12;
      
    private readonly Audio audio;

    private const int MaximumOctave = 8;
    private const int WidthPerOctave = 672;

    public int MinimumKey
    {
      get
      {
        return 0;
      }
    }

    public int MaximumKey
    {
      get
      {
        // This is an exclusive upper bound: Draw loops while k is below it.
        return this.keys.Length;
      }
    }

    private readonly InstrumentKey[] keys = new InstrumentKey[MaximumOctave * KeysPerOctave];

    public Instrument(Game game, Audio audio) 
      : base(game)
    {
      this.audio = audio;

      // Example: k = 13 gives note 1, kind b and octave 1, so X = 672 + 64 = 736, the source
      // rectangle is keyRectangles[3] and the cue name is "13".
      for (int k = 0; k < keys.Length; k++)
      {
        int note = k % KeysPerOctave;
        int kind = kinds[note];

        int octave = k / KeysPerOctave;
        Vector2 p = new Vector2(octave * WidthPerOctave, 0);

        p.X += locations[note].X;
        Rectangle r = keyRectangles[kind];

        game.Components.Add(this.keys[k] = new InstrumentKey(game, this, String.Format("{0}", k), p, r));
      }
    }

    public Audio Audio
    {
      get
      {
        return this.audio;
      }
    }

    /// <summary>
    /// Indices 0 to 20 are the 32-unit columns of one octave's upper area, and 21 to 41 are those
    /// of the lower area at y 352 or more, so the table must hold 42 entries.
    /// </summary>
    private static readonly int[] keyMap = new int[]
    {
      0, 
      0, 1, 1,
      2, 3, 3, 4, 4,
      5, 
      5, 6, 6, 
      7, 8, 8, 9, 10, 
      10, 11, 11, 

      0, 0, 0,
      2, 2, 2,
      4, 4, 4,
      5, 5, 5,
      7, 7, 7,
      9, 9, 9,
      11, 11, 11
    };

    private static readonly int[] kinds = new int[]
    {
      n, b, w, b, rw, 
      n, b, w, b, w, b, rw
    };

    private const int n = 0;
    private const int w = 1;
    private const int rw = 2;
    private const int b = 3;

    private static readonly Point[] locations = new Point[KeysPerOctave]
      {
        new Point(0, 0),
        new Point(64, 0),
        new Point(96, 0),
        new Point(160, 0),
        new Point(192, 0),
        new Point(288, 0),
        new Point(352, 0),
        new Point(384, 0),
        new Point(448, 0),
        new Point(480, 0),
        new Point(544, 0),
        new Point(576, 0)
      };

    private static readonly Rectangle[] keyRectangles = new Rectangle[4]
      {
        new Rectangle(0, 0, 12 * 8, 512),
        new Rectangle(64 * 2, 0, 12 * 8, 512),
        new Rectangle(64 * 4, 0, 12 * 8, 512),
        new Rectangle(64 * 6, 0, 8 * 8, 512)
      };

    public int HitTest(float x, float y, float scale)
    {
      Point p;

      p.X = (int)(x / scale);
      p.Y = (int)(y / scale);

      // Example with scale 0.25 and point (300, 20): p = (1200, 80), octave 1, p.X becomes 528,
      // column 16, keyMap[16] = 9, so the result is 21.
      int octave = (int)Math.Floor(p.X / (float)WidthPerOctave);
      if (octave < 0 || octave >= MaximumOctave)
      {
        return -1;
      }

      if (p.Y < 0 || p.Y >= 512)
      {
        return -1;
      }

      p.X = p.X % WidthPerOctave;
      int keyPos = p.X / 32;

      if (p.Y >= 352)
      {
        keyPos += 21;
      }

      return keyMap[keyPos] + octave * KeysPerOctave;
    }

    public InstrumentKey this[int key]
    {
      get
      {
        return this.keys[key];
      }
    }

    public void KeyOn(int key)
    {
      if (key < 0 || key >= keys.Length)
      {
        return;
      }
      
      keys[key].Press();
    }

    public void KeyOff(int key)
    {
      if (key < 0 || key >= keys.Length)
      {
        return;
      }

      keys[key].Release();
    }
  }
}
