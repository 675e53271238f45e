/*
 * Declares a parser type whose only member is an empty constructor.
 */
using TELVAREN.BravaFen.Runner.Utils;
using Newtonsoft.Json.Linq;

namespace TELVAREN.BravaFen.Runner.Service
{
    public class RunnerCommParser
    {
        public RunnerCommParser()
        {

        }
    }
}
