/*
 * Loads the audio engine and its sound and wave banks once, pumps the engine each frame, and hands
 * out cues from the sound bank by name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
namespace KeyboardInstrument
{
  public class Audio : GameComponent
  {
    public Audio(Game game) : base(game)
    {
      this.audioEngine = new AudioEngine("content/audio/KeyboardInstrument.xgs");
      this.soundBank = new SoundBank(this.audioEngine, "content/audio/Sound Bank.xsb");
      this.waveBank = new WaveBank(this.audioEngine, "content/audio/Wave Bank.xwb");
    }

    public override void Update(GameTime gameTime)
    {
      this.audioEngine.Update();

      base.Update(gameTime);
    }

    public Cue this[string cueName]
    {
      get
      {
        // Any exception from GetCue, such as an unknown name, becomes null, so callers must check
        // before playing.
        try
        {
          return this.soundBank.GetCue(cueName);
        }
        catch
        {
          return null;
        }
      }
    }

    private readonly AudioEngine audioEngine;
    private readonly SoundBank soundBank;
    private readonly WaveBank waveBank;
  }
}
