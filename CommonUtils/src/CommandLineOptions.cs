/*
 * Parses an argument array against option aliases registered beforehand with AddSwitch and
 * AddValue, so those calls must come before Parse. Each alias is stored without its leading
 * character and maps to an id. Parse walks the arguments, records switches as true and value
 * options as the following argument, both keyed by id, and GetSwitch and GetValue read those
 * results. Unknown options and bare words are skipped, and repeated Parse calls add to earlier
 * results.
 */
using System;
using System.Collections.Generic;

namespace CommonUtils
{
    /// <summary>
    /// Simple command line options parser which will output results via string, boolean accessible functions
    /// </summary>
    public class CommandLineOptions
    {
        /// <summary>
        /// Alias (option text minus its first character) to switch id; aliases are case-sensitive,
        /// so /Q and /q differ.
        /// </summary>
        private Dictionary<string, string> m_switchMap;
        /// <summary>
        /// Switch ids seen by Parse; entries are only ever added as true, so absence means off.
        /// </summary>
        private Dictionary<string, bool> m_switch;
        private Dictionary<string, string> m_valueMap;
        /// <summary>
        /// Value id to the last value given for it on the command line.
        /// </summary>
        private Dictionary<string, string> m_value;

        /// <summary>
        /// Constructor
        /// </summary>
        public CommandLineOptions()
        {
            m_switch = new Dictionary<string, bool>();
            m_switchMap = new Dictionary<string, string>();
            m_value = new Dictionary<string, string>();
            m_valueMap = new Dictionary<string, string>();
        }

        /// <summary>
        /// Check if the specified parameter was already filled in dictionary
        /// </summary>
        /// <param name="param">The parameter to be checked</param>
        /// <returns>True if parameter exists, otherwise false</returns>
        private bool IsParameterExists(string param)
        {
            // Switch and value aliases share one namespace, so the same alias cannot be registered
            // as both.
            return m_switchMap.ContainsKey(param) || m_valueMap.ContainsKey(param);
        }

        /// <summary>
        /// Get the parameter name
        /// </summary>
        /// <param name="arg">The parameter to be obtained</param>
        /// <returns></returns>
        private string GetParameterName(string arg)
        {
            //Remove the '/' or '-' char
            return arg.Substring(1);
        }

        private void ParseSwitch(string param)
        {
            // The id is added once; a repeated switch leaves it true.
            if (!m_switch.ContainsKey(m_switchMap[param]))
            {
                m_switch.Add(m_switchMap[param], true);
            }
        }

        private void ParseValue(string param, string nextParam)
        {
            if (!m_value.ContainsKey(m_valueMap[param]))
            {
                // An argument starting with / or - counts as the next option, not a value, so a
                // value such as -5 is reported as missing.
                if (nextParam.StartsWith("/") || nextParam.StartsWith("-"))
                {
                    throw new ArgumentException("No value specified for argument " + param);
                }
                m_value.Add(m_valueMap[param], nextParam);
            }
            else
            {
                if (nextParam.StartsWith("/") || nextParam.StartsWith("-"))
                {
                    throw new ArgumentException("No value specified for argument " + param);
                }
                // A repeated value option overwrites, so with /out a /out b the id ends up holding
                // b.
                m_value[m_valueMap[param]] = nextParam;
            }
        }

        /// <summary>
        /// Extend the map with new switch arguments
        /// </summary>
        /// <param name="id">The string value representing the switch identifier (ie. quiet, x86, etc)</param>
        /// <param name="parameters">Expected parameters separated by a vertical bar (|) i.e. '/quiet|/q', '/extract|/x'</param>
        public void AddSwitch(string id, string parameters)
        {
            // For example '/quiet|/q' yields the aliases quiet and q, both mapped to id.
            string[] switches = parameters.Split('|');
            foreach (string param in switches)
            {
                // Only the first character is dropped, whatever it is, so aliases must be written
                // with their / or - prefix; 'quiet' would register as uiet.
                string sparam = GetParameterName(param);
                if (IsParameterExists(sparam))
                {
                    // Duplicates are checked before each Add, so aliases added earlier in the same
                    // call stay registered when a later one is rejected.
                    throw new ArgumentException("Error: Invalid duplicate option specification: " + sparam);
                }
                m_switchMap.Add(sparam, id);
            }
        }

        /// <summary>
        /// Extend the map with new value arguments
        /// </summary>
        /// <param name="id">The string value representing the switch identifier (ie. quiet, x86, etc)</param>
        /// <param name="parameters">Expected parameters seperated by a vertical bar (|) i.e. '/installFolder', '/channelId|/cid'</param>
        public void AddValue(string id, string parameters)
        {
            string[] values = parameters.Split('|');
            foreach (string param in values)
            {
                string sparam = GetParameterName(param);
                if (IsParameterExists(sparam))
                {
                    throw new ArgumentException("Error: Invalid duplicate option specification: " + sparam);
                }
                m_valueMap.Add(sparam, id);
            }
        }

        /// <summary>
        /// Returns the actual string value of a defined switch
        /// </summary>
        /// <param name="id">The identifier of the switch argument</param>
        /// <returns>Null if id not defined</returns>
        public string GetValue(string id)
        {
            if (m_value.ContainsKey(id))
            {
                return m_value[id];
            }
            // null when the value option was not given on the command line or the id was never
            // registered.
            return null;
        }

        /// <summary>
        /// Returns true or false based on the current state of the id
        /// </summary>
        /// <param name="id"></param>
        /// <returns>boolean</returns>
        public bool GetSwitch(string id)
        {
            // False both for an id that was never registered and for one absent from the command
            // line.
            return (m_switch.ContainsKey(id) && m_switch[id]);
        }

        /// <summary>
        /// Parse all cmdline arguments into the map values
        /// </summary>
        /// <param name="cmdLineArgs">Pass in the entire string[] array of cmdline args</param>
        public void Parse(string[] cmdLineArgs)
        {
            List<string> args = new List<string>();
            foreach (string arg in cmdLineArgs)
            {
                args.Add(arg);
            }

            // Example: with switch quiet for /q and value folder for /out, the args /q /out dir
            // extra give GetSwitch("quiet") true and GetValue("folder") "dir", and extra is
            // skipped.
            int i = 0;
            while (i < args.Count)
            {
                // Either prefix reaches the same alias: /q and -q both look up q.
                if (args[i].StartsWith("/") || args[i].StartsWith("-"))
                {
                    string param = GetParameterName(args[i]);
                    //Check if Switch or Value
                    if (m_switchMap.ContainsKey(param))
                    {
                        ParseSwitch(param);
                        i = i + 1;
                    }
                    else if (m_valueMap.ContainsKey(param))
                    {
                        // A value option as the last argument has nothing to consume.
                        if (args.Count <= (i + 1))
                        {
                            throw new ArgumentException("No value specified for argument " + param);
                        }
                        string nextParam = args[i + 1];
                        ParseValue(param, nextParam);
                        // Steps over both the option and the value it consumed.
                        i = i + 2;
                    }
                    else
                    {
                        // Unregistered options are ignored rather than rejected.
                        i = i + 1;
                    }
                }
                else
                {
                    i = i + 1;
                }
            }
            return;
        }
    }
}
