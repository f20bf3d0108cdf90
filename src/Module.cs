using System.Windows.Forms;
using System.Threading;

class Module
{
    public static unsafe int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow)
    {
        // Windows Forms needs an STA thread; set before any form is created.
        Thread.CurrentThread.ApartmentState = ApartmentState.STA;
        // Blocks until Form1 closes.
        Application.Run(new MP42AVIEdit.Form1());
        return 0;
    }
}
