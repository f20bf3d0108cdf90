using System;
using System.Windows.Forms;

// Opaque handle type, declared as windows.h does.
struct HINSTANCE__ {}

class Module
{
    // STA must be set before any form is created; Mono will not change a running thread's apartment.
    [STAThread]
    static unsafe int Main()
    {
        return WinMain(null,null,null,1);
    }

    public static unsafe int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow)
    {
        // Blocks until Form1 closes.
        Application.Run(new MP42AVIEdit.Form1());
        return 0;
    }
}
