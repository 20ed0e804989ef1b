// Stands in for CnControls' on-screen joystick: the host sets the axes.
namespace CnControls
{
    public static class CnInputManager
    {
        static float horizontal, vertical;

        public static void SetAxis(float h, float v) { horizontal = h; vertical = v; }

        public static float GetAxis(string axisName) =>
            axisName == "Horizontal" ? horizontal : axisName == "Vertical" ? vertical : 0f;
    }
}
