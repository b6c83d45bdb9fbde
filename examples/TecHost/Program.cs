// Host stand-in for TecConverter: the program that triggers a conversion leaves the .tec paths
// in the shared memory block MMFTEC1 and calls TecConverter.ConvertAll. Mono shares no named
// block between processes, so this host writes the block in its own process.
using System;
using System.IO.MemoryMappedFiles;
using LandaTro;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: TecHost <file.tec>...");
            return 1;
        }
        // Layout: the number of paths, then each path as its length and its characters, all UTF-16.
        int size = 2;
        foreach (string path in args)
            size += 2 + 2 * path.Length;
        using (MemoryMappedFile block = MemoryMappedFile.CreateNew("MMFTEC1", size))
        {
            using (MemoryMappedViewAccessor acc = block.CreateViewAccessor())
            {
                int offset = 0;
                acc.Write(offset, (char)args.Length);
                offset += 2;
                foreach (string path in args)
                {
                    acc.Write(offset, (char)path.Length);
                    offset += 2;
                    foreach (char c in path)
                    {
                        acc.Write(offset, c);
                        offset += 2;
                    }
                }
            }
            int converted = TecConverter.ConvertAll();
            Console.WriteLine(converted);
            foreach (string file in TecConverter.files)
                Console.WriteLine(file);
            // An unreadable .tec is left out of TecConverter.files.
            return TecConverter.files.Count == 2 * args.Length ? 0 : 1;
        }
    }
}
