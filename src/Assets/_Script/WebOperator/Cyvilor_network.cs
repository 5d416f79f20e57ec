//namespace of the maker's network library; the game names it in using lines only, so a placeholder type keeps it
namespace Cyvilor_network
{
    internal static class Cyvilor_Placeholder
    {
    }
}
