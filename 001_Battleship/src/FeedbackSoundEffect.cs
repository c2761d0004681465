 /*
  * Plays one audio file when started and reports finished immediately, so a queue moves on without
  * waiting for the sound.
  */
 using Battleship.Audio;
using Battleship.Feedback;

namespace Battleship
{ 
    public class FeedbackSoundEffect : IFeedback
    {
        private EAudioFile m_File;
        /// <summary>
        /// Passed straight to the audio system; it defaults to true when omitted.
        /// </summary>
        private bool m_InterruptPlaying;

        public FeedbackSoundEffect(EAudioFile file, bool interruptPlaying = true)
        {
            m_File = file;
            m_InterruptPlaying = interruptPlaying;
        }

        public void OnStart()
        {
            AudioSystem.Instance.PlayAudioFile(m_File, m_InterruptPlaying);
        }

        public void OnUpdate()
        {
        }

        public void OnEnd()
        {
        }

        public bool IsFinished()
        {
            return true;
        }
    }
}
