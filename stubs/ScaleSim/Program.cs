// Runner of the README scale examples (not part of the product): it drives the product's own scale
// drivers against the stand-in scale of VirtualSerialScale and prints what both sides saw.
//   ScaleSim.exe weight <Driver> <frame>...   a 001 driver through weightCalculateFactory; the
//                                             scale answers each poll with the next frame
//   ScaleSim.exe plu016|plu021 <plu file>     PLU lines through Aclas_PS1 (016) / AclasPS1X (021)
//                                             and the PS1DLL stand-in, then one weight reading
using System;
using System.Collections.Generic;
using System.Threading;
using CalculateWeightScale;

namespace ScaleSim
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length >= 3 && args[0] == "weight") return Weight(args[1], args);
            if (args.Length == 2 && (args[0] == "plu016" || args[0] == "plu021")) return Plu(args[0], args[1]);
            Console.WriteLine("usage: ScaleSim.exe weight <Driver> <frame>... | plu016 <file> | plu021 <file>");
            return 2;
        }

        static int Weight(string driver, string[] args)
        {
            using (VirtualSerialScale scale = new VirtualSerialScale())
            {
                Queue<string> frames = new Queue<string>();
                for (int i = 2; i < args.Length; i++) frames.Enqueue(args[i]);
                scale.AnswerLines(cmd =>
                {
                    string frame = frames.Count > 0 ? frames.Dequeue() : null;
                    Console.WriteLine("[scale] got \"{0}\", sends {1}", cmd, frame == null ? "nothing" : "\"" + frame + "\"");
                    return frame;
                });
                weightCalculateFactory.ScaleInit(driver, new[] { "9600", "8", scale.PortName, "1", "0" });
                for (int poll = 0; poll <= args.Length - 2; poll++)
                {
                    Dictionary<string, string> d;
                    weightCalculateFactory.GetScaleReturnParams(driver, out d);
                    Console.WriteLine("[pos]   Weight={0} TareWeight={1} IsStable={2} IsSuttle={3} IsZero={4}",
                        d["Weight"], d["TareWeight"], d["IsStable"], d["IsSuttle"], d["IsZero"]);
                    Thread.Sleep(300);
                }
                weightCalculateFactory.Close(driver);
            }
            return 0;
        }

        static int Plu(string part, string file)
        {
            using (VirtualSerialScale scale = new VirtualSerialScale())
            {
                scale.AnswerLines(cmd =>
                {
                    Console.WriteLine("[scale] got \"{0}\"", cmd);
                    return cmd == "W" ? " 1.250KG\r\n" : "OK\r\n";
                });
                string[] comParams = { "9600", "8", scale.PortName, "1", "0" };
                CalulateWeight driver = part == "plu016" ? new Km_CalculateWeightScale.Km_ScaleAll.Aclas_PS1() : new ZenveVia.AclasPS1X();
                driver.ScaleInit(comParams);
                driver.Open();
                bool sent = part == "plu016" ? Km_CalculateWeightScale.Km_ScaleAll.Aclas_PS1.DownLoadPlu(file) : ZenveVia.AclasPS1X.DownLoadPlu(file);
                Console.WriteLine("[pos]   {0} DownLoadPlu: {1}", driver.GetType().Name, sent);
                Dictionary<string, string> d;
                driver.GetScaleReturnParams(out d);
                Console.WriteLine("[pos]   Weight={0} IsStable={1}", d["Weight"], d["IsStable"]);
                driver.Close();
            }
            return 0;
        }
    }
}
