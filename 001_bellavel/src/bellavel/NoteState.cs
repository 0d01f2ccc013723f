/*
 * Tracks on/off flags for note numbers 0 to 127 as a 128-bit set split across two 64-bit words;
 * notes outside that range are ignored when set and always read as off.
 */
namespace bellavel
{
    public class NoteState {
    
        /// <summary>
        /// Word 0 holds notes 0–63 and word 1 holds 64–127, so note 70 is bit 6 of word 1.
        /// </summary>
        ulong[] m_state = new ulong[2];
    
        public NoteState() {
            m_state[0] = 0;
            m_state[1] = 0;
        }
    
        public void setNoteState(int note, bool on) {
            if (note < 0 || note > 127) {
                return;
            }
        
            if (on) {
                m_state[getHigh(note)] |= (((ulong)1) << getLow(note));
            }
            else {
                m_state[getHigh(note)] &= ~(((ulong)1) << getLow(note));
            }
        }
    
        public bool isNoteOn(int note) {
            if (note < 0 || note > 127) {
                return false;
            }
            return (m_state[getHigh(note)] & (((ulong)1) << getLow(note))) != 0;
        }
    
        private int getHigh(int note) {
            if (note >= 64) {
                return 1;
            }
            return 0;
        }
    
        private int getLow(int note) {
            if (note >= 64) {
                return note - 64;
            }
            return note;
        }
    }
}
