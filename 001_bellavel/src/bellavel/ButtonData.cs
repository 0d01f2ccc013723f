/*
 * Holds an integer offset and a name together as a mutable value type.
 */
namespace bellavel
{
    public struct ButtonData {
        public int offset;
        public string name;

        public ButtonData(int offset, string name) {
            this.offset = offset;
            this.name = name;
        }
    }
}
