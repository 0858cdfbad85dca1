using System;
using System.Collections.Generic;
using System.Reflection;
using CommandLine;
using CommandLine.Text;
using Cyrinia.LM;
using Cyrinia.Slicer;

namespace Aura.CLI
{
    public class Program
    {
        /// <summary>
        /// Immutable option set that the parser fills through the constructor by matching its
        /// parameters to the properties. When an option is added or moved, keep the parameters in
        /// the same order as the property declarations.
        /// </summary>
        public class Options
        {
            /// <summary>
            /// Backing fields are assigned only in the constructor, so an Options value does not
            /// change after parsing.
            /// </summary>
            private readonly IEnumerable<string> _models;
            private readonly string _input;
            private readonly string _session;
            private readonly string _project;
            private readonly string _output;
            private readonly bool _center;
            private readonly bool _force;

            /// <summary>
            /// As a sequence option it takes every following value up to the next switch, so "-m
            /// part.stl part2.stp" gives two entries.
            /// </summary>
            [Option('m', "models", HelpText = "Model files to slice, several filenames should be separated by spaces. Models shouldn't intersect.")]
            public IEnumerable<string> Models => _models;

            [Option('i', "input", HelpText = "Input data file with information about models and layups in JSON format.")]
            public string Input => _input;
            
            [Option('s', "session", HelpText = "Session file with slicing settings in JSON format.")]
            public string Session => _session;
            [Option('p', "project", HelpText = "The Aura project (*.auprojx) to slice.")]
            public string Project => _project;
            /// <summary>
            /// This is the only required option, so leaving out -o makes parsing fail, which Main
            /// turns into exit code 1.
            /// </summary>
            [Option('o', "output", Required = true, HelpText = "Output file.")]
            public string Output => _output;

            [Option('c', "center", HelpText = "In case of single part put it to the center of the buildplate.")]
            public bool Center => _center;

            [Option('f', "force", HelpText = "Overwrite existing output file.")]
            public bool Force => _force;
            
            /// <summary>
            /// These examples appear in the help text and are built with the same constructor. They
            /// show the alternative sources: model files with a session, an input data file with a
            /// session, or a project file alone.
            /// </summary>
            [Usage(ApplicationAlias = "aura.cli")]
            public static IEnumerable<Example> Examples {
                get
                {
                    return new List<Example>()
                    {
                        new Example("Process g-code for model", new Options( 
                            models: new List<string>() {"part.stl" }, 
                            input: "",
                            session: "settings.aus.json", 
                            project: "",
                            output: "part.gcode",
                            center: true,
                            force: false
                            )
                        ),
                        new Example("Process g-code for several models", new Options( 
                            new List<string>() { "part.stl", "part2.stp" }, 
                            input: "",
                            session: "settings.aus.json", 
                            project: "",
                            output: "part.gcode",
                            center: false,
                            force: false
                            )
                        ),
                        new Example("Process g-code with custom layup rules for parts", new Options( 
                            models: new List<string>(), 
                            input: "parts-data.json",
                            session: "settings.aus.json", 
                            project: "",
                            output: "part.gcode",
                            center: false,
                            force: false
                            )
                        ),
                        new Example("Process .auprojx project file", new Options( 
                            models: new List<string>(), 
                            input: "",
                            session: "", 
                            project: "part.auprojx",
                            output: "part.gcode",
                            center: false,
                            force: false
                            )
                        )
                    };
                } 
            }

            public Options(IEnumerable<string> models, string input, string session,string project, string output, bool center, bool force)
            {
                _models = models;
                _input = input;
                _session = session;
                _project = project;
                _output = output;
                _center = center;
                _force = force;
            }
        }
        
        /// <summary>
        /// Runs the main thread in a single-threaded COM apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Printed before parsing, so it also appears for help requests and invalid arguments.
            Console.WriteLine("Aura.CLI is in beta stage. In case of any problems please write to support@vendor.example.");
            // Parser.Default writes the help and error text itself, so the failure branch only has
            // to set the exit code.
            Parser.Default.ParseArguments<Options>(args)
                .WithParsed(options =>
                {
                    Process(options);
                })
                .WithNotParsed(errors =>
                {
                    System.Environment.Exit(1);
                });
        }
        

        private static void Process(Options options)
        {
            ConsoleErrorWriterDecorator.ApplyToConsole();
            Console.WriteLine("Aura.CLI " + ThisAssembly.AssemblyInformationalVersion);
            var copyrightAttribute = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute), false);
            if (copyrightAttribute != null)
            {
                Console.WriteLine(copyrightAttribute.Copyright);
            }

            SlicingProcessor processor;
            processor = new SlicingProcessor();

            LicenseManager lm = new LicenseManager();

            // The Boolean result picks the exit code. Environment.Exit ends the process at once,
            // so control never comes back to the parse callback in Main.
            bool success = processor.Process(options, lm);
            if (success)
            {
                System.Environment.Exit(0);
            }
            else
            {
                System.Environment.Exit(2);
            }
        }
    }
}
