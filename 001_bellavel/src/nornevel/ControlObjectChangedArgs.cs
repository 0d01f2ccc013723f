/*
 * Passes object, rack and module ids straight to the NewControlObjectArgs constructor and adds no
 * members.
 */
namespace nornevel
{
    public class ControlObjectChangedArgs : NewControlObjectArgs
    {
        public ControlObjectChangedArgs(int objectId, int rackId, int moduleId) : base(objectId, rackId, moduleId)
        {
        }
    }
}
