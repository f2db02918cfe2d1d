// Stand-in for Freedom Scientific's DriverUtility.exe (part of the JAWS screen reader), which registers
// and removes braille drivers. JAWS can't be had here: this only records each call. It appends its
// command line as one line to DriverUtility.log in the current folder, prints that line, and exits 0.
using System;
using System.IO;

namespace DriverUtility
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string line = string.Join(" ", args);
            File.AppendAllText("DriverUtility.log", line + Environment.NewLine);
            Console.WriteLine(line);
            return 0;
        }
    }
}
