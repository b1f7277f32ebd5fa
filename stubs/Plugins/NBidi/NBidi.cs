// Replacement for the NBidi library (NBidi.NBidi.LogicalToVisual): a small working version of the Unicode
// bidirectional algorithm for one embedding level, enough to put right-to-left text (Arabic, Hebrew) with
// left-to-right runs and numbers into display order. Explicit embeddings and isolates are not handled.
using System.Collections.Generic;
using System.Text;

namespace NBidi
{
	public static class NBidi
	{
		/// <summary>
		/// The text in display order. The paragraph direction comes from its first strong character;
		/// each line is ordered on its own.
		/// </summary>
		public static string LogicalToVisual(string logicalString)
		{
			return Reorder(logicalString, -1);
		}

		// Bidi classes used here.
		private enum C { L, R, AL, EN, AN, ES, ET, CS, NSM, WS, S, ON }

		/// <summary>paragraphLevel -1 takes the direction from the first strong character; 0 is LTR, 1 RTL.</summary>
		internal static string Reorder(string text, int paragraphLevel)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++)
				lines[i] = ReorderLine(lines[i], paragraphLevel);
			return string.Join("\n", lines);
		}

		internal static bool HasRightToLeft(string text)
		{
			if (text == null)
				return false;
			foreach (char ch in text)
			{
				C c = Classify(ch);
				if (c == C.R || c == C.AL)
					return true;
			}
			return false;
		}

		private static string ReorderLine(string line, int paragraphLevel)
		{
			int n = line.Length;
			if (n == 0)
				return line;

			C[] types = new C[n];
			for (int i = 0; i < n; i++)
				types[i] = Classify(line[i]);
			C[] original = (C[])types.Clone();

			int level = paragraphLevel;
			if (level < 0)
			{
				level = 0;
				for (int i = 0; i < n; i++)
				{
					if (types[i] == C.L)
						break;
					if (types[i] == C.R || types[i] == C.AL)
					{
						level = 1;
						break;
					}
				}
			}
			C sor = level == 1 ? C.R : C.L;

			// W1: non-spacing marks take the type of the character before them.
			for (int i = 0; i < n; i++)
			{
				if (types[i] == C.NSM)
					types[i] = i == 0 ? sor : types[i - 1];
			}
			// W2, W3: numbers after Arabic letters are Arabic numbers; AL becomes R.
			C lastStrong = sor;
			for (int i = 0; i < n; i++)
			{
				C t = types[i];
				if (t == C.L || t == C.R || t == C.AL)
					lastStrong = t;
				else if (t == C.EN && lastStrong == C.AL)
					types[i] = C.AN;
			}
			for (int i = 0; i < n; i++)
			{
				if (types[i] == C.AL)
					types[i] = C.R;
			}
			// W4: one separator between two numbers of the same kind joins them.
			for (int i = 1; i < n - 1; i++)
			{
				if (types[i] == C.ES && types[i - 1] == C.EN && types[i + 1] == C.EN)
					types[i] = C.EN;
				else if (types[i] == C.CS && types[i - 1] == C.EN && types[i + 1] == C.EN)
					types[i] = C.EN;
				else if (types[i] == C.CS && types[i - 1] == C.AN && types[i + 1] == C.AN)
					types[i] = C.AN;
			}
			// W5: terminators next to European numbers become numbers.
			for (int i = 0; i < n; i++)
			{
				if (types[i] != C.ET)
					continue;
				int end = i;
				while (end < n && types[end] == C.ET)
					end++;
				bool touchesNumber = (i > 0 && types[i - 1] == C.EN) || (end < n && types[end] == C.EN);
				for (int j = i; j < end; j++)
					types[j] = touchesNumber ? C.EN : C.ON;
				i = end - 1;
			}
			// W6: other separators and terminators are neutral.
			for (int i = 0; i < n; i++)
			{
				if (types[i] == C.ES || types[i] == C.ET || types[i] == C.CS)
					types[i] = C.ON;
			}
			// W7: European numbers after left-to-right text are left-to-right.
			lastStrong = sor;
			for (int i = 0; i < n; i++)
			{
				C t = types[i];
				if (t == C.L || t == C.R)
					lastStrong = t;
				else if (t == C.EN && lastStrong == C.L)
					types[i] = C.L;
			}
			// N1, N2: neutrals between two runs of one direction take it, otherwise the paragraph's.
			for (int i = 0; i < n; i++)
			{
				if (!IsNeutral(types[i]))
					continue;
				int end = i;
				while (end < n && IsNeutral(types[end]))
					end++;
				C before = i == 0 ? sor : Direction(types[i - 1]);
				C after = end == n ? sor : Direction(types[end]);
				C resolved = before == after ? before : sor;
				for (int j = i; j < end; j++)
					types[j] = resolved;
				i = end - 1;
			}

			// I1, I2: levels.
			int[] levels = new int[n];
			for (int i = 0; i < n; i++)
			{
				C t = types[i];
				if (level == 0)
					levels[i] = t == C.R ? 1 : (t == C.AN || t == C.EN) ? 2 : 0;
				else
					levels[i] = (t == C.L || t == C.EN || t == C.AN) ? 2 : 1;
			}
			// L1: segment separators, whitespace before them and at the line end go to the paragraph level.
			bool trailing = true;
			for (int i = n - 1; i >= 0; i--)
			{
				C t = original[i];
				if (t == C.S)
				{
					levels[i] = level;
					trailing = true;
				}
				else if (t == C.WS && trailing)
				{
					levels[i] = level;
				}
				else
				{
					trailing = false;
				}
			}

			// L2: reverse every run at each level from the highest down to 1.
			char[] chars = line.ToCharArray();
			int[] order = new int[n];
			for (int i = 0; i < n; i++)
				order[i] = i;
			int highest = 0;
			int lowestOdd = int.MaxValue;
			for (int i = 0; i < n; i++)
			{
				if (levels[i] > highest)
					highest = levels[i];
				if (levels[i] % 2 == 1 && levels[i] < lowestOdd)
					lowestOdd = levels[i];
			}
			for (int l = highest; l >= lowestOdd && l >= 1; l--)
			{
				for (int i = 0; i < n; i++)
				{
					if (levels[order[i]] < l)
						continue;
					int end = i;
					while (end < n && levels[order[end]] >= l)
						end++;
					System.Array.Reverse(order, i, end - i);
					i = end - 1;
				}
			}

			StringBuilder sb = new StringBuilder(n);
			for (int i = 0; i < n; i++)
			{
				int src = order[i];
				char ch = chars[src];
				// L4: mirrored characters in right-to-left runs.
				if (levels[src] % 2 == 1)
					ch = Mirror(ch);
				sb.Append(ch);
			}
			// Keep surrogate pairs (emoji) in their order after the reversal.
			return FixSurrogates(sb.ToString());
		}

		private static bool IsNeutral(C t)
		{
			return t == C.WS || t == C.S || t == C.ON;
		}

		private static C Direction(C t)
		{
			return t == C.L ? C.L : C.R; // R, EN and AN count as right-to-left for neutrals
		}

		private static C Classify(char ch)
		{
			if (ch == '\t' || ch == '\u001F' || ch == '\u000B')
				return C.S;
			if (ch >= '0' && ch <= '9')
				return C.EN;
			if (ch >= '\u06F0' && ch <= '\u06F9')
				return C.EN;
			if ((ch >= '\u0660' && ch <= '\u0669') || ch == '\u066B' || ch == '\u066C')
				return C.AN;
			if (ch == '+' || ch == '-')
				return C.ES;
			if (ch == '#' || ch == '$' || ch == '%' || ch == '\u00B0' || ch == '\u00A3' || ch == '\u00A5' || ch == '\u20AC' || ch == '\u066A')
				return C.ET;
			if (ch == ',' || ch == '.' || ch == ':' || ch == '/' || ch == '\u00A0' || ch == '\u060C')
				return C.CS;
			if ((ch >= '\u064B' && ch <= '\u065F') || ch == '\u0670' || (ch >= '\u06D6' && ch <= '\u06ED' && ch != '\u06DD' && ch != '\u06DE' && ch != '\u06E5' && ch != '\u06E6' && ch != '\u06E9')
				|| (ch >= '\u0591' && ch <= '\u05BD') || (ch >= '\u0300' && ch <= '\u036F'))
				return C.NSM;
			if ((ch >= '\u0590' && ch <= '\u05FF') || (ch >= '\u07C0' && ch <= '\u085F') || (ch >= '\uFB1D' && ch <= '\uFB4F'))
				return C.R;
			if ((ch >= '\u0600' && ch <= '\u06FF') || (ch >= '\u0750' && ch <= '\u077F') || (ch >= '\u08A0' && ch <= '\u08FF')
				|| (ch >= '\uFB50' && ch <= '\uFDFF') || (ch >= '\uFE70' && ch <= '\uFEFE'))
				return C.AL;
			if (char.IsWhiteSpace(ch))
				return C.WS;
			if (char.IsSurrogate(ch))
				return C.ON;
			if (char.IsLetter(ch) || char.IsDigit(ch))
				return C.L;
			return C.ON;
		}

		private static readonly Dictionary<char, char> Mirrors = new Dictionary<char, char>
		{
			{ '(', ')' }, { ')', '(' }, { '[', ']' }, { ']', '[' }, { '{', '}' }, { '}', '{' },
			{ '<', '>' }, { '>', '<' }, { '\u00AB', '\u00BB' }, { '\u00BB', '\u00AB' }
		};

		private static char Mirror(char ch)
		{
			char m;
			return Mirrors.TryGetValue(ch, out m) ? m : ch;
		}

		private static string FixSurrogates(string s)
		{
			char[] chars = s.ToCharArray();
			for (int i = 0; i < chars.Length - 1; i++)
			{
				if (char.IsLowSurrogate(chars[i]) && char.IsHighSurrogate(chars[i + 1]))
				{
					char t = chars[i];
					chars[i] = chars[i + 1];
					chars[i + 1] = t;
					i++;
				}
			}
			return new string(chars);
		}
	}
}
