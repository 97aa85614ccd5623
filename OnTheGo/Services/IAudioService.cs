/*
 * A single operation that plays the audio file named by a filename string.
 */
namespace OnTheGo.Services
{
    public interface IAudioService
    {
        void PlayAudioFile(string filename);
    }
}
