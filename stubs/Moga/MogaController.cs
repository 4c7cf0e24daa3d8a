// Stand-in for the MOGA gamepad plug-in's MogaController: no controller is ever connected, no key is down and
// every axis rests at 0.
public class MogaController
{
    public static class ControllerConnection
    {
        public const int Disconnected = 0;
        public const int Bluetooth = 1;
    }

    private const int KEY_UP = 1;

    public int getState(int state)
    {
        return ControllerConnection.Disconnected;
    }

    public int getKeyCode(int keyCode)
    {
        return KEY_UP;
    }

    public float getAxisValue(int axis)
    {
        return 0f;
    }

    public void onPause()
    {
    }

    public void onResume()
    {
    }
}
