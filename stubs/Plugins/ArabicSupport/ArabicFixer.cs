// Replacement for the ArabicSupport library (ArabicSupport.ArabicFixer.Fix): a small working version of what it
// does for engines that draw text left to right only. Arabic letters are given their joined forms (isolated,
// initial, medial, final, and the lam-alef ligatures), then the text is put into display order, right to left,
// with runs of Latin text and numbers kept readable. Text with no right-to-left letters is returned as it is.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public static class ArabicFixer
	{
		public static string Fix(string str)
		{
			if (string.IsNullOrEmpty(str) || !NBidi.NBidi.HasRightToLeft(str))
				return str;
			return NBidi.NBidi.Reorder(Shape(str), 1);
		}

		private const char Lam = '\u0644';
		private const char Tatweel = '\u0640';

		// letter, isolated, final, initial, medial (0 = the letter has no such form)
		private static readonly int[,] FormTable =
		{
			{ 0x0621, 0xFE80, 0, 0, 0 }, // hamza
			{ 0x0622, 0xFE81, 0xFE82, 0, 0 }, // alef with madda above
			{ 0x0623, 0xFE83, 0xFE84, 0, 0 }, // alef with hamza above
			{ 0x0624, 0xFE85, 0xFE86, 0, 0 }, // waw with hamza above
			{ 0x0625, 0xFE87, 0xFE88, 0, 0 }, // alef with hamza below
			{ 0x0626, 0xFE89, 0xFE8A, 0xFE8B, 0xFE8C }, // yeh with hamza above
			{ 0x0627, 0xFE8D, 0xFE8E, 0, 0 }, // alef
			{ 0x0628, 0xFE8F, 0xFE90, 0xFE91, 0xFE92 }, // beh
			{ 0x0629, 0xFE93, 0xFE94, 0, 0 }, // teh marbuta
			{ 0x062A, 0xFE95, 0xFE96, 0xFE97, 0xFE98 }, // teh
			{ 0x062B, 0xFE99, 0xFE9A, 0xFE9B, 0xFE9C }, // theh
			{ 0x062C, 0xFE9D, 0xFE9E, 0xFE9F, 0xFEA0 }, // jeem
			{ 0x062D, 0xFEA1, 0xFEA2, 0xFEA3, 0xFEA4 }, // hah
			{ 0x062E, 0xFEA5, 0xFEA6, 0xFEA7, 0xFEA8 }, // khah
			{ 0x062F, 0xFEA9, 0xFEAA, 0, 0 }, // dal
			{ 0x0630, 0xFEAB, 0xFEAC, 0, 0 }, // thal
			{ 0x0631, 0xFEAD, 0xFEAE, 0, 0 }, // reh
			{ 0x0632, 0xFEAF, 0xFEB0, 0, 0 }, // zain
			{ 0x0633, 0xFEB1, 0xFEB2, 0xFEB3, 0xFEB4 }, // seen
			{ 0x0634, 0xFEB5, 0xFEB6, 0xFEB7, 0xFEB8 }, // sheen
			{ 0x0635, 0xFEB9, 0xFEBA, 0xFEBB, 0xFEBC }, // sad
			{ 0x0636, 0xFEBD, 0xFEBE, 0xFEBF, 0xFEC0 }, // dad
			{ 0x0637, 0xFEC1, 0xFEC2, 0xFEC3, 0xFEC4 }, // tah
			{ 0x0638, 0xFEC5, 0xFEC6, 0xFEC7, 0xFEC8 }, // zah
			{ 0x0639, 0xFEC9, 0xFECA, 0xFECB, 0xFECC }, // ain
			{ 0x063A, 0xFECD, 0xFECE, 0xFECF, 0xFED0 }, // ghain
			{ 0x0641, 0xFED1, 0xFED2, 0xFED3, 0xFED4 }, // feh
			{ 0x0642, 0xFED5, 0xFED6, 0xFED7, 0xFED8 }, // qaf
			{ 0x0643, 0xFED9, 0xFEDA, 0xFEDB, 0xFEDC }, // kaf
			{ 0x0644, 0xFEDD, 0xFEDE, 0xFEDF, 0xFEE0 }, // lam
			{ 0x0645, 0xFEE1, 0xFEE2, 0xFEE3, 0xFEE4 }, // meem
			{ 0x0646, 0xFEE5, 0xFEE6, 0xFEE7, 0xFEE8 }, // noon
			{ 0x0647, 0xFEE9, 0xFEEA, 0xFEEB, 0xFEEC }, // heh
			{ 0x0648, 0xFEED, 0xFEEE, 0, 0 }, // waw
			{ 0x0649, 0xFEEF, 0xFEF0, 0xFBE8, 0xFBE9 }, // alef maksura
			{ 0x064A, 0xFEF1, 0xFEF2, 0xFEF3, 0xFEF4 }, // yeh
			{ 0x067E, 0xFB56, 0xFB57, 0xFB58, 0xFB59 }, // peh
			{ 0x0686, 0xFB7A, 0xFB7B, 0xFB7C, 0xFB7D }, // tcheh
			{ 0x0698, 0xFB8A, 0xFB8B, 0, 0 }, // jeh
			{ 0x06A9, 0xFB8E, 0xFB8F, 0xFB90, 0xFB91 }, // keheh
			{ 0x06AF, 0xFB92, 0xFB93, 0xFB94, 0xFB95 }, // gaf
			{ 0x06CC, 0xFBFC, 0xFBFD, 0xFBFE, 0xFBFF }, // farsi yeh
		};

		private struct Forms
		{
			public char Isolated, Final, Initial, Medial;
		}

		private static readonly Dictionary<char, Forms> Letters = BuildLetters();

		private static Dictionary<char, Forms> BuildLetters()
		{
			Dictionary<char, Forms> letters = new Dictionary<char, Forms>();
			for (int i = 0; i < FormTable.GetLength(0); i++)
			{
				Forms f;
				f.Isolated = (char)FormTable[i, 1];
				f.Final = (char)FormTable[i, 2];
				f.Initial = (char)FormTable[i, 3];
				f.Medial = (char)FormTable[i, 4];
				letters[(char)FormTable[i, 0]] = f;
			}
			return letters;
		}

		// Lam followed by an alef: the ligature's isolated and final forms.
		private static readonly Dictionary<char, char[]> LamAlef = new Dictionary<char, char[]>
		{
			{ '\u0622', new[] { '\uFEF5', '\uFEF6' } },
			{ '\u0623', new[] { '\uFEF7', '\uFEF8' } },
			{ '\u0625', new[] { '\uFEF9', '\uFEFA' } },
			{ '\u0627', new[] { '\uFEFB', '\uFEFC' } }
		};

		private static bool IsMark(char c)
		{
			return (c >= '\u064B' && c <= '\u065F') || c == '\u0670';
		}

		// Can join the letter after it.
		private static bool JoinsForward(char c)
		{
			Forms f;
			return c == Tatweel || (Letters.TryGetValue(c, out f) && f.Initial != 0);
		}

		// Can join the letter before it.
		private static bool JoinsBackward(char c)
		{
			Forms f;
			return c == Tatweel || (Letters.TryGetValue(c, out f) && f.Final != 0);
		}

		private static char Previous(string s, int i)
		{
			for (int j = i - 1; j >= 0; j--)
			{
				if (!IsMark(s[j]))
					return s[j];
			}
			return '\0';
		}

		private static int NextIndex(string s, int i)
		{
			for (int j = i + 1; j < s.Length; j++)
			{
				if (!IsMark(s[j]))
					return j;
			}
			return -1;
		}

		private static string Shape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				Forms f;
				if (!Letters.TryGetValue(c, out f))
				{
					sb.Append(c);
					continue;
				}

				bool joinPrevious = JoinsBackward(c) && JoinsForward(Previous(s, i));
				int next = NextIndex(s, i);

				char[] ligature;
				if (c == Lam && next >= 0 && LamAlef.TryGetValue(s[next], out ligature))
				{
					sb.Append(joinPrevious ? ligature[1] : ligature[0]);
					// Marks between the lam and the alef stay after the ligature.
					for (int j = i + 1; j < next; j++)
						sb.Append(s[j]);
					i = next;
					continue;
				}

				bool joinNext = next >= 0 && JoinsForward(c) && JoinsBackward(s[next]);
				char shaped;
				if (joinPrevious && joinNext)
					shaped = f.Medial;
				else if (joinPrevious)
					shaped = f.Final;
				else if (joinNext)
					shaped = f.Initial;
				else
					shaped = f.Isolated;
				sb.Append(shaped != 0 ? shaped : c);
			}
			return sb.ToString();
		}
	}
}
