/*
 * Reads three command line arguments and either packs a folder into a PBO file or unpacks a PBO
 * file into a folder, printing usage text for any other argument count. Both paths create a
 * PBOOperations.PBOFile, hook its progress event to print each entry name, run the operation and
 * dispose the object. Packing then generates a SHA key and assigns it back to the same object.
 * Unpacking can take its target from a Windows folder dialog instead of the arguments. Exceptions
 * in either path are caught and their message is printed between lines of asterisks.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace PBOConsole
{
    class Program
    {
        static void ShowInfo()
        {
            Console.WriteLine("PBO console running");
            Console.WriteLine("usage:");
            Console.WriteLine("   PBOConsole.exe -pack <folder_to_pack> <resulting_file_name>");
            Console.WriteLine("   PBOConsole.exe -unpack <file_to_unpack> <folder_for_unpacked_files>");
            Console.WriteLine("   PBOConsole.exe -unpack <file_to_unpack> -dialog");
            Console.WriteLine("example:");
            Console.WriteLine("   PBOConsole.exe -pack C:\\MyPboFolder C:\\MyPboFile.pbo");
        }

        /// <summary>
        /// The FolderBrowserDialog used by the -unpack -dialog path needs the main thread to run in
        /// a single threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] Args)
        {
            // With three arguments but a first argument other than -pack or -unpack, neither
            // branch runs and nothing is printed.
            if (Args.Length == 3)
            {
                if (Args[0] == "-pack")
                {
                    try
                    {
                        if (Directory.Exists(Args[1]))
                        {
                            PBOOperations.PBOFile MyPBO = new PBOOperations.PBOFile();
                            MyPBO.OnOperationProgress += new PBOOperations.PBOFile.PBOEventHandler(PBO_OnOperationProgress);
                            MyPBO.PackDirectory(Args[1], Args[2]);
                            // Runs only after PackDirectory has returned, so the key is generated
                            // and then assigned on the same PBOFile instance that did the packing.
                            byte[] KeyValue = MyPBO.GenerateShaKey();
                            MyPBO.AssignShaKey(KeyValue);
                            MyPBO.Dispose();
                        }
                        else
                        {
                            Console.WriteLine(String.Format("Couldn't find directory: {0}", Args[1]));
                        }
                    }
                    catch(Exception ex) 
                    {
                        Console.WriteLine("***");
                        Console.WriteLine("An error has occured during file operation:");
                        Console.WriteLine(ex.Message);
                        Console.WriteLine("***");
                    }
                }
                if (Args[0] == "-unpack")
                {
                    try
                    {
                        if (File.Exists(Args[1]))
                        {
                            // The literal -dialog stands in for the target folder, and Args[2] is
                            // then overwritten with the path built from the user's choice.
                            if (Args[2] == "-dialog")
                            {
                                String CurrentPath = Path.GetDirectoryName(Args[1]);
                                FolderBrowserDialog MyFolderDialog = new FolderBrowserDialog();
                                // Opens the dialog in the folder that holds the PBO file.
                                MyFolderDialog.SelectedPath = CurrentPath;
                                if (MyFolderDialog.ShowDialog() == DialogResult.OK)
                                {
                                    Args[2] = MyFolderDialog.SelectedPath;
                                    // Add final backward slash if not found
                                    if (Args[2][Args[2].Length - 1] != '\\') Args[2] = String.Format("{0}\\", Args[2]);
                                    String FileName = Path.GetFileNameWithoutExtension(Path.GetFileName(Args[1]));
                                    // The target is named after the file, so C:\Data\Mission.pbo
                                    // with C:\Out chosen gives C:\Out\Mission.
                                    Args[2] = String.Format("{0}{1}", Args[2], FileName);
                                }
                                else
                                {
                                    // Cancelling the dialog ends the program without unpacking
                                    // anything.
                                    MyFolderDialog.Dispose();
                                    return;
                                }
                                MyFolderDialog.Dispose();
                            }
                            PBOOperations.PBOFile MyPBO = new PBOOperations.PBOFile();
                            MyPBO.OnOperationProgress += new PBOOperations.PBOFile.PBOEventHandler(PBO_OnOperationProgress);
                            MyPBO.UnPackToDirectory(Args[1], Args[2]);
                            MyPBO.Dispose();
                        }
                        else
                        {
                            Console.WriteLine(String.Format("Couldn't find file: {0}", Args[1]));
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("***");
                        Console.WriteLine("An error has occured during file operation:");
                        Console.WriteLine(ex.Message);
                        Console.WriteLine("***");
                    }
                }
            }
            else
            {
                ShowInfo();
            }
        }

        /// <summary>
        /// Writes one console line per progress event, showing the entry name the PBOFile reports.
        /// </summary>
        private static void PBO_OnOperationProgress(Object sender, PBOOperations.PBOEventArgs e)
        {
            Console.WriteLine(e.EntryName);
        }
    }
}
