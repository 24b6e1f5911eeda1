// Stand-in for the touch panel driver's touch record, with only what Canvas reads: the screen
// point and whether the touch went down, moved or went up.
namespace CanvasTool
{
    public struct tOTM_Touch
    {
        public const int DOWN = 1;
        public const int MOVE = 2;
        public const int UP = 3;

        public int X;
        public int Y;
        public int Status;
    }
}
