/*
 * Generates random names from sample names with a character-level Markov chain. The constructor
 * splits samples on commas, uppercases them and records, for each run of order letters, every
 * letter that follows it. NextName seeds with a random run from one sample, grows it letter by
 * letter from those followers up to that sample's length, fixes the casing, and retries until the
 * name is new and long enough, remembering each name it gives until Reset.
 */
using System;
using System.Collections.Generic;


namespace GarneRa.utility
{
    public class MarkovNameGenerator
    {
        private const int MAX_TRIES = 1000;
        private readonly int m_minLength;
        private readonly int m_order;
        private readonly Random m_rnd = new Random();
        /// <summary>
        /// Maps each run of m_order letters to every letter seen after it, duplicates kept, so
        /// common followers are drawn more often.
        /// </summary>
        private readonly Dictionary<string, List<char>> m_chains = new Dictionary<string, List<char>>();
        private readonly List<string> m_samples = new List<string>();
        private readonly List<string> m_used = new List<string>();

        public MarkovNameGenerator(IEnumerable<string> _sampleNames, int _order, int _minLength)
        {
            // Order and minimum length are clamped to at least 1.
            if (_order < 1)
            {
                _order = 1;
            }

            if (_minLength < 1)
            {
                _minLength = 1;
            }


            m_order = _order;
            m_minLength = _minLength;

            // collect all data from sample set
            foreach (string inputName in _sampleNames)
            {
                string[] parts = inputName.Split(',');

                foreach (string part in parts)
                {
                    string name = part.Trim().ToUpper();
                    // Parts shorter than order + 1 are dropped, since they give no run with a
                    // following letter.
                    if (name.Length < _order + 1)
                    {
                        continue;
                    }

                    m_samples.Add(name);
                }
            }

            // Build up the dictionary of Markov chains 
            foreach (string name in m_samples)
            {
                // Example with order 2 and ANNA: i takes 0 and 1, adding AN -> N and NN -> A.
                for (int i = 0; i < name.Length - _order; ++i)
                {
                    string key = name.Substring(i, _order);

                    List<char> freq;

                    if (m_chains.ContainsKey(key))
                    {
                        freq = m_chains[key];
                    }
                    else
                    {
                        freq = new List<char>();
                        m_chains[key] = freq;
                    }

                    freq.Add(name[i + _order]);
                }
            }
        }

        public string NextName
        {
            get
            {
                // Retries until the result is unused and at least m_minLength long. When no such
                // name is found in MAX_TRIES draws, e.g. all reachable names are used, this gives
                // null; Reset clears the used list.
                string name;
                int tries = 0;

                // get new name if already used
                // or name length is too few
                do
                {
                    if (++tries > MAX_TRIES)
                    {
                        return null;
                    }

                    // pick a random seed sequence
                    int sampleIndex = m_rnd.Next(m_samples.Count);
                    int maxSampleLength = m_samples[sampleIndex].Length;

                    // Next's upper bound is exclusive, so the seed starts at 0 to Length - order -
                    // 1, leaving at least one letter after the seed in the sample.
                    name = m_samples[sampleIndex].Substring(m_rnd.Next(0, m_samples[sampleIndex].Length - m_order), m_order);

                    // keep adding characters until we hit a terminal chain
                    while (name.Length < maxSampleLength)
                    {
                        string token = name.Substring(name.Length - m_order, m_order);
                        char letter = GetLetter(token);
                        if (letter != '?')
                        {
                            name += GetLetter(token);
                        }
                        else
                        {
                            break; // No Matches - finish
                        }
                    }

                    // Multi-word results are rebuilt with empty parts dropped, single spaces and
                    // each word capitalized; e.g. NEW  YORK becomes New York.
                    if (name.Contains(" "))
                    {
                        string[] parts = name.Split(' ');
                        name = string.Empty;
                        for (int i = 0; i < parts.Length; ++i)
                        {
                            if (parts[i] == string.Empty)
                            {
                                continue;
                            }
                            if (parts[i].Length == 1)
                            {
                                parts[i] = parts[i].ToUpper();
                            }
                            else
                            {
                                parts[i] = parts[i].Substring(0, 1) + parts[i].Substring(1).ToLower();
                            }

                            if (name != string.Empty)
                            {
                                name += " ";
                            }

                            name += parts[i];
                        }
                    }
                    else
                    {
                        // Samples are uppercase, so this keeps the first letter and lowers the
                        // rest: ANNA becomes Anna.
                        name = name.Substring(0, 1) + name.Substring(1).ToLower();
                    }

                } while (m_used.Contains(name) || name.Length < m_minLength);

                // Recording the name makes later calls skip it until Reset.
                m_used.Add(name);
                return name;
            }
        }

        /// <summary>
        /// Reset Name History.
        /// </summary>
        public void Reset()
        {
            m_used.Clear();
        }

        /// <summary>
        /// Get the next letter for the given token
        /// </summary>
        private char GetLetter(string _token)
        {
            // A run never followed by a letter in the samples has no entry, and '?' tells the
            // caller to stop.
            if (!m_chains.ContainsKey(_token))
            {
                // Reached terminal sequence. return '?'
                return '?';
            }

            List<char> letters = m_chains[_token];
            // Uniform pick over the list, so with followers N, D, N the letter N comes back two
            // times in three.
            int index = m_rnd.Next(letters.Count);
            return letters[index];
        }
    }
}
