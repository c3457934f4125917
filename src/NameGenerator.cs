/*
 * Builds random gamer-style names. The first call seeds Unity's random state, then draws a main
 * word and sometimes a descriptor from working pools that shrink as words are used, so repeats
 * wait until a pool empties. The joined text then gets a case style, an optional separator in
 * place of spaces, and optional bookends. Reset refills both pools.
 */
using UnityEngine;
using System.Collections.Generic;

public static class NameGenerator {

	#region static vars
	static string[,] bookEnds = new string[,] { 
		{ "-", "-" },
		{ "-=", "=-" },
		{ "<", ">" },
        { "x", "x" },
        { "xXx", "xXx" },
	};
	static string[] separators  = new string[] { " ", "-", "_", ".", string.Empty };
	static string[] mainWords   = new string[] {"gamer", "fish", "assassin", "boi", "dude", "waffle", 
		"slicer", "pixel", "pxl", "bro", "pudding", "test", "dread", "sword", "pro", "willy", "dragon", 
		"ninja", "crazy", "grenade", "h4ck3r", "killah", "get good", "n00b", "fatty", "soldier", "raptor", "t-rex",
        "beast" , "beast mode" , "pepe", "skil", "rat" , "crzy", "dud", "kelpy", "doffod", "rigly", "sputnik",
        "crash", "phone", "flosser", "eggplant", "friday", "jojo", "kilzin", "rapty", "jambty", "vishuss", "ridley",
        "batman", "ravenshold", "lambtron", "heat", "duffy", "swolf", "commander", "herbie", "mutant", "defender",
        "klik", "soul", "joe", "jim", "james", "ben", "benny", "will", "logan", "rex", "ryan", "matt", "whip",
        "ronny", "fuego", "icy mike", "kimbo", "shogun", "murda", "lint", "fuzzy", "cash", "$$money$$", "matix",
        "blind", "skrip", "shark", "castello", "castiel", "pablo", "index",
	};
	static string[] descriptors = new string[] { 
		"insane", "flaming", "ya boy", "@", "the best", "crazed", "funny", "killer", "123", "kid", "pro", "usa",
		"wicked", "furry", "beastly", "lul", "pogchamp", "c00l", "flossy", "last standing", "raven", "toaster",
        "ripter", "rekt", "get rekt", "unrekt", "gud", "godly", "bestest", "hardened", "cracked", "55", "404",
        "100", "sunday", "kid", "C9", "LG", "TSM", "www.", "rubber", "666", "Q_Q", "T_T", "minty", "rascal", ";-)",
        ":D", "<3", "</3",  "killa", "0wner", "0wnage", "lel", "omegalul", "slick", "beat", "d3", "bony", "stuck",
        "dusty", "fast", "pete's", "your boy's", "ur gurl", "owning", "flyin", "multi", "insane", "200 IQ", "triggered",
        "tilted", "karmic", "willful", "disgraced", "chewy",
	};
	#endregion

	#region non-static vars
	static List<string> availableMainWords = new List<string>();
	static List<string> availableDescriptors = new List<string>();

	static bool _init = false;
	#endregion

	/// <summary>
	/// Runs once per session: seeds Unity's shared Random state from the tick count, which also
	/// changes what every other Random user sees, then fills the pools.
	/// </summary>
	static void Initialize() {
		if (!_init) {
            Random.InitState(System.Environment.TickCount);
			Reset();
			_init = true;
		}
	}

	/// <summary>
	/// Copies the full lists into the pools, so words already handed out can come up again.
	/// </summary>
	static public void Reset() {
		availableMainWords = new List<string>(mainWords);
		availableDescriptors = new List<string>(descriptors);
        Util.LogFormat("Reset pools");
	}

	#region main use functions
		static public string RandomName(out string mainWord, out string descriptor) {
			Initialize();
			string str = string.Empty;

            // Weights 4 and 1 favour no descriptor. Only names without a descriptor can get a
            // number, at even odds.
            bool shouldDesc = Util.WeightedChoice(new float[] { 4, 1 }, new bool[] { false, true });
            bool shouldNumber = false;
            if (!shouldDesc) {
                shouldNumber = Util.WeightedChoice(new float[] { 1, 1 }, new bool[] { true, false });
            }

			//get main word
			if ( availableMainWords.Count == 0 ) {
				// An empty pool falls back to the full list, so repeats are possible until Reset.
				mainWord = mainWords[Random.Range(0, mainWords.Length)];
			} else {
				mainWord = availableMainWords[Random.Range(0, availableMainWords.Count)];
				availableMainWords.Remove(mainWord);
			}

			//get descriptor
			descriptor = string.Empty;

            str += mainWord;
			if (shouldDesc) {
				if ( availableDescriptors.Count == 0 ) {
					descriptor = descriptors[Random.Range(0, descriptors.Length)];
				} else {
					descriptor = availableDescriptors[Random.Range(0, availableDescriptors.Count)];
					// descriptors lists "kid" and "insane" twice, and Remove drops only one copy,
					// so those two can come up twice before the pool empties.
					availableDescriptors.Remove(descriptor);
				}

				// The upper int bound is exclusive, so only 0 or 1 comes out and default is never
				// reached.
				switch (Random.Range(0,2)) {
					case 0:
						//main word descriptor
    					str = str + " " + descriptor;
						break;
					case 1:
						//descriptor main word
    					str = descriptor + " " + str;
						break;
					default:
						break;
				}
			}

            if (shouldNumber) {
                // All three candidates are drawn first, for example 7, 42 and 315. Weights 2, 10
                // and 4 then favour the two-digit one.
                str = str + " " + Util.WeightedChoice(new float[] { 2, 10, 4 }, new int[] { Random.Range(0, 10), Random.Range(10, 100), Random.Range(100, 1000) });
            }

			int caseChoice = Util.WeightedChoice(new float[] { 10, 6, 4, 15 }, new int[] { 0, 1, 2, 3 });
			switch (caseChoice) {
				case 0:
					str = LowerCase(str);
					break;
				case 1:
					str = UpperCase(str);
					break;
				case 2:
					str = MixedCase(str);
					break;
				default:
					str = TitleCase(str);
					break;
			}

			//choose a seperator
			bool shouldSep = Util.WeightedChoice(new float[] { 1, 2 }, new bool[] { true, false });
			// Every space is replaced, including those inside entries like "get good". The empty
			// separator joins words, so "Ninja Crazed" becomes "NinjaCrazed".
			if (shouldSep) {
				str = Separate(str, separators[Random.Range(0, separators.Length)]);
			}

			//bookends
			bool shouldBook = false;
			if (!shouldDesc) {
				shouldBook = Util.WeightedChoice(new float[] { 1, 6 }, new bool[] { true, false });
			}
			// This overrides the 1:6 draw above. A bare main word gets bookends on a coin flip, so
			// the 1:6 odds apply only when a number was added.
			if (!shouldDesc && !shouldNumber) shouldBook = (Random.Range(0, 2) == 0);
			if (shouldBook) {
				int bookIndex = Random.Range(0, bookEnds.GetLength(0));
				str = BookEnd(str, bookEnds[bookIndex, 0], bookEnds[bookIndex, 1]);
			}

			return str;
		}
		static string LowerCase(string str) {
			return str.ToLower();
		}

		static string UpperCase(string str) {
			return str.ToUpper();
		}

		/// <summary>
		/// Uppercases only the first character of each space-split word and leaves the rest
		/// unchanged. It runs before separators, so words are still divided by spaces here.
		/// </summary>
		static string TitleCase(string str) {
			string result = string.Empty;
			string[] words = str.Split(' ');
			for (int i = 0; i < words.Length; i++) {
				char[] w = words[i].ToCharArray();
				w[0] = char.ToUpper(w[0]);

				if (i == 0) {
					result = new string(w);
				} else {
					result = result + " " + new string(w);
				}
			}
			return result;
		}

		/// <summary>
		/// Uppercases characters at every other index, starting at index 0 or 1 chosen at random.
		/// For example, parity 1 turns "dragon" into "dRaGoN".
		/// </summary>
		static string MixedCase(string str) {
			char[] chars = str.ToCharArray();
			int parity = Random.Range(0, 2);
			for (int i = 0; i < chars.Length; i ++) {
				if (i % 2 == parity) {
					chars[i] = char.ToUpper(chars[i]);
				}
			}
			return new string(chars);
		}

		static string Separate(string str, string sep) {
			return str.Replace(" ", sep);
		}

		static string BookEnd(string str, string front, string back) {
			return front + str + back;
		}
	#endregion
}
