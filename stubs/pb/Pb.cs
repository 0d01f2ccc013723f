// Stand-in for the device's protocol library: its native part is pb.c beside this file; of its
// managed namespace the app only imports the name (KnobsFragment), so it holds no members.
namespace pb
{
    static class Library { }
}
