/*
 * Enables keyboard cues, then lets SingleInstanceManager run the app or forward this launch to a
 * running instance.
 */
using System;
using System.Runtime.InteropServices;

namespace Telvorix.AnalirLight.Publication 
{
    public class EntryPoint
	{
        [DllImport("user32.dll")]
        private static extern int SystemParametersInfo(int uAction, int uParam, int lpvParam, int fuWinIni);
        private const int SPI_SETKEYBOARDCUES = 0x1003;
        
        [STAThread]
		public static void Main(string[] args) 
		{
            // Passing 0 as fuWinIni means the change is not written to the user profile.
            SystemParametersInfo(SPI_SETKEYBOARDCUES, 0, 1, 0);
            var manager = new SingleInstanceManager();
			manager.Run(args);
		}  
	}
}
