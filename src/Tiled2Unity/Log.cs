/*
 * Provides console logging. Report writes a plain or formatted message to the console while the
 * read-only Enabled flag is true, and it is set true here. Logger writes a Begin line when
 * constructed and an End line when disposed, so wrapping code in a using block brackets its log
 * output.
 */
using System;
using System.Xml.XPath;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Tiled2Unity
{
    public static class Log
    {
        static public void Report(string msg)
        {
            if (Enabled)
            {
                Console.WriteLine(msg);
            }
        }

        static public void Report(string fmt, params object[] args)
        {
            Log.Report(string.Format(fmt, args));
        }

        // Enable/disable log messages
        static private readonly bool Enabled = true;
    }

    // Additional logging helper to show blocks of executed code
    public class Logger : IDisposable
    {
        private string message;

        public Logger(string fmt, params object[] args)
            : this(string.Format(fmt, args))
        {
        }

        public Logger(string message)
        {
            this.message = message;
            Log.Report("[Tiled2Unity]Begin: {0}", this.message);
        }

        public void Dispose()
        {
            Log.Report("[Tiled2Unity]End: {0}", this.message);
        }
    }

}
