// Stand-in for the gesture engine's gesture record, which only the callback delegate in
// Delegates.cs names. Nothing reads it, so it has no members.
namespace RenriRix
{
    public struct tCYTATOR_Gesture
    {
    }
}
