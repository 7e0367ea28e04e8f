using System;
using System.Threading;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the game (the boot scene) and runs the player loop until standard input closes, or for the number
    /// of frames given as the first argument, then quits.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Boot.StartGame();
            var server = Boot.Server;
            Debug.Log("Stand-in server at " + server.BaseUrl + ", platform " + Application.platform);
            int frames = args.Length > 0 ? int.Parse(args[0]) : -1;
            bool inputClosed = false;
            if (frames < 0)
                new Thread(() => { Console.In.ReadToEnd(); inputClosed = true; }) { IsBackground = true }.Start();
            for (int i = 0; frames < 0 ? !inputClosed : i < frames; i++)
            {
                EngineHost.RunFrame();
                if (EngineHost.QuitRequested)
                    break;
                Thread.Sleep((int)(Time.deltaTime * 1000));
            }
            EngineHost.Quit();
            server.Stop();
            return 0;
        }
    }
}
