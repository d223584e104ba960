/*
 * Records an AI's reasoning as rich-text lines, each carrying a colored mark for true, false,
 * doubtful, note or consequence statements and a tab indentation tracked by Indent and Outdent.
 * Simple formats one line and hands it straight to Log. Begin, True, False, Assert and the other
 * buffering methods add lines to a list until End joins them into one block, passes it to Log and
 * empties the list. Most methods return the instance so calls chain, and SeqStart resets the flag
 * that SeqAssert uses to stop after the first true condition.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class AIDecision {
	public static string path; public static char indentChar = '\t'; // only because I will test this also in a text editor
	public int indentLevel = 0;
	
	// change this text color etc, to display line of relevance in console in your own color
	// must be colored!
	public static string markTrue = "<color=#009900>+";
	public static string markFalse = "<color=#990000>-";
	public static string markDoubt = "<color=#999900>?";
	public static string markNote = "<color=#000099>";
	public static string markConsequence = "<color=#009900>⟹";

	/// <summary>
	/// Set once a SeqAssert condition holds; while it is set, further SeqAssert calls record
	/// nothing until SeqStart clears it.
	/// </summary>
	private bool seqFoundTrue = false;
	
	public string indent = string.Empty;
	/// <summary>
	/// indent2 stays one indentChar deeper than indent; consequences, joined block lines and Raw
	/// continuation lines use it.
	/// </summary>
	public string indent2 = indentChar.ToString();
	
	List<string> lines = new List<string>();

	string playerTitle = "?";

	/// <summary>
	/// Without a player, every line is labelled AI(?).
	/// </summary>
	public AIDecision(Player player = null) {
		if (player != null) {
			playerTitle = player.title;
		}
	}

	public static void InstantiateNewGame () {
		if (!Debug.isDebugBuild) {
			return;
		}
	}

	/// <summary>
	/// Trims, collapses each whitespace run into one space and capitalizes nothing back, so "  hp\n
	/// low True " becomes "hp low true"; the replacement also hits True and False inside longer
	/// words.
	/// </summary>
	public static string Sanitize(string str) {
		str = str.Trim();
		str = Regex.Replace(str, @"\s+", " ");
		str = str.Replace("True", "true");
		str = str.Replace("False", "false");
		return str;
	}
	public static string RichToPlainText(string str) {
		// The lazy match removes each tag separately, so "<color=#009900>+ a</color>" becomes "+
		// a".
		return Regex.Replace(str, "(</color>|<color=.*?>|</?b>)", string.Empty);
	}
	
	static void Log (string str) {
		if (!Debug.isDebugBuild) {
			return;
		}
	}
	
	public AIDecision Indent() {
		this.indentLevel += 1;
		indent = new string(indentChar, indentLevel);
		indent2 = new string(indentChar, indentLevel + 1);
		return this;
	}
	
	/// <summary>
	/// Going below level zero makes new string throw ArgumentOutOfRangeException, so each Outdent
	/// needs an earlier Indent.
	/// </summary>
	public AIDecision Outdent() {
		this.indentLevel -= 1;
		indent = new string(indentChar, indentLevel);
		indent2 = new string(indentChar, indentLevel + 1);
		return this;
	}
	
	public AIDecision ClearIdent() {
		this.indentLevel = 0;
		indent = string.Empty;
		indent2 = indentChar.ToString();
		return this;
	}
	
	public AIDecision Simple(string True = null, string False = null, string Doubt = null, string Note = null, string Raw = null,
		string Conditional = null, string ConditionalFalse = null, bool Condition = false, string Category = "") {
		// The conditional pair is resolved first; with no ConditionalFalse, a false Condition logs
		// Conditional itself under the false mark.
		if (Conditional != null) {
			if (ConditionalFalse != null) {
				if (Condition) {
					return Simple(Conditional);
				} else {
					return Simple(ConditionalFalse);
				}
			} else {
				if (Condition) {
					return Simple(Conditional);
				} else {
					return Simple(False: Conditional);
				}
			}
		}
		
		if (Raw != null) {
			Log(indent + "AI(" + playerTitle +") " + Raw);
			return this;
		}
		
		// Only the first non-null of True, False, Doubt and Note is used; with none, an empty text
		// is logged with no mark.
		string log = string.Empty; string logCategory = string.Empty;
		if (True != null) {
			log = True;
			logCategory = markTrue;
		} else if (False != null) {
			log = False;
			logCategory = markFalse;
		} else if (Doubt != null) {
			log = Doubt;
			logCategory = markDoubt;
		} else if (Note != null) {
			log = Note;
			logCategory = markNote;
		}
		
		if (Category == string.Empty) {
			Log(indent + string.Format ("AI({0}) {1} {2} </color>", playerTitle, logCategory, Sanitize(log)));
		} else {
			Log(indent + string.Format ("AI({0}) : {1} {2} {3} </color>", playerTitle, Category, logCategory, Sanitize(log)));
		}
		
		return this;
	}
	
	public AIDecision Begin(string category = null) {
		if (string.IsNullOrEmpty(category)) {
			this.lines.Add(indent + string.Format("AI({0}) <b>(</b>", playerTitle));
		} else {
			this.lines.Add(indent + string.Format ("AI({0}) : {1} <b>(</b>", playerTitle, category));
		}
		return this;
	}
	
	public AIDecision True(string assertion)  {
		this.lines.Add(indent + AIDecision.markTrue + " " + Sanitize(assertion) + "</color>");
		return this;
	}
	
	public AIDecision False(string assertion) {
		this.lines.Add(indent + AIDecision.markFalse + " " + Sanitize(assertion) + "</color>");
		return this;
	}
	
	public AIDecision Consequance (string assertion) {
		this.lines.Add(indent2 + AIDecision.markConsequence + " " + Sanitize(assertion) + "</color>");
		return this;
	}
	
	public AIDecision Assert(bool condition, string True, string False = null) {
		// With a single text, a false condition logs that same text under the false mark.
		if (False == null) {
			if (condition) {
				return this.True(True);
			}
			return this.False(True);
		}
		if (condition) {
			return this.True(True);
		}
		return this.True(False);
	}
	
	string Cause(string reason, string consequence) {
		return reason + " ⟹ " + consequence;
	}
	
	public AIDecision Assert(bool condition, string Condition, string True, string False) {
		if (condition) {
			return this.True(Condition).Consequance(True);
		}
		return this.False(Condition).Consequance(False);
	}
	
	public AIDecision SeqAssert(bool condition, string True, string False = null) {
		// Example: conditions false, true, false log a minus line, then a plus line, and skip the
		// third.
		if (!seqFoundTrue) {
			Assert(condition, True, False);
			seqFoundTrue = condition;
		}
		return this;
	}
	
	public AIDecision SeqStart() {
		seqFoundTrue = false;
		return this;
	}
	
	public AIDecision Doubt(string assertion) {
		lines.Add(indent + AIDecision.markDoubt + " " + Sanitize(assertion) + "</color>");
		return this;
	}
	
	public AIDecision Note(string assertion) {
		lines.Add(indent + AIDecision.markNote + Sanitize(assertion) + "</color>");
		return this;
	}
	
	public AIDecision Line(string text = "") {
		lines.Add(indent + Sanitize(text));
		return this;
	}
	
	public AIDecision Text(string text) {
		lines.Add(indent + Sanitize(text));
		return this;
	}
	
	/// <summary>
	/// Sanitized text joins the last buffered line with no separator; an empty buffer first gets an
	/// empty line to append to.
	/// </summary>
	public AIDecision Append(string text) {
		int i = lines.Count - 1;
		if (lines.Count == 0) {
			lines.Add("");
			i = 0;
		}
		lines[i] += Sanitize(text);
		return this;
	}
	
	public AIDecision Raw(string assertion, bool Indent = true) {
		// Raw text is not sanitized; inner newlines get indent2 so continuation lines sit one
		// level deeper.
		string toOutput = assertion.Trim();
		if (Indent) {
			toOutput = toOutput.Replace ("\n", "\n" + indent2);
		}
		lines.Add(indent + toOutput);
		return this;
	}

	public string End () {
		// Indentation is reset before joining, so indent2 is a single indentChar here: lines
		// "AI(x) <b>(</b>" and "+ a</color>" become "AI(x) <b>(</b>\n\t+ a</color>\n<b>)</b>".
		ClearIdent();
		
		if (lines.Count == 0) {
			// With nothing buffered, null is returned and Log is not called.
			return null;
		}
		
		string returned = string.Join("\n" + indent2, lines.ToArray()) + "\n<b>)</b>";
		Log(returned);
		lines.Clear();
		return returned;
	}
	
	/// <summary>
	/// Lets a caller flush the buffer inside a return expression and still return its value.
	/// </summary>
	public T EndAndReturn <T> (T value) {
		End();
		return value;
	}
	
	~AIDecision () {
		// Lines still buffered when the instance is collected are flushed here.
		End();
	}
}
