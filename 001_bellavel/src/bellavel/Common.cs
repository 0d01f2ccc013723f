// StartFragment and ConnectionsFragment import this namespace; they use nothing from it.
namespace bellavel.Common
{
}
