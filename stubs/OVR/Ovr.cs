// Stands in for the headset SDK's native structs (OVR): two ints each, as Ovr.Recti's field
// offsets in src/Ovr/OVRNatives.cs need.
namespace Ovr
{
    public struct Vector2i
    {
        public int x;
        public int y;
    }

    public struct Sizei
    {
        public int w;
        public int h;
    }
}
