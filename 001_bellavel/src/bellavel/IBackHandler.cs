/*
 * Declares one method through which an implementer handles a back press and reports a bool result.
 */
namespace bellavel
{
    public interface IBackHandler
    {
        bool handleBackPress();
    }
}
