/*
 * Holds the lines of a text script and can build them from source text. The source is split into
 * lines, comment lines starting with ';' are dropped, and each remaining line is trimmed. Each
 * non-empty line is then cut into plain-text runs and bracketed tags. Each piece becomes a
 * TextLineData with a name ('Default' for plain text) and its arguments. isNextTextGetter decides
 * when to advance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Sigh;

[Serializable]
public class TextData
{
	[SerializeField]
	List<TextLineData> _textLineList = new List<TextLineData>();
	public IReadOnlyList<TextLineData> textLineList { get => _textLineList; }
	/// <summary>
	/// Defaults to a left-click check; the setter rejects null and keeps the current getter.
	/// </summary>
	Func<bool> _isNextTextGetter = () => Input.GetMouseButtonDown(0);
	public Func<bool> isNextTextGetter
	{
		set
		{
			if (value == null)
			{
				Debug.LogError("isNextTextGetter must not null");
				return;
			}
			_isNextTextGetter = value;
		}
		get => _isNextTextGetter;
	}

	class _ParseElement
	{
		public string name = string.Empty;
		public List<string> args = new List<string>();

		public _ParseElement(string tagName, IEnumerable<string> setArgs)
		{
			name = tagName;
			args = setArgs.ToList();
		}
		public _ParseElement(string tagName, string setArg = null)
		{
			name = tagName;
			if (setArg != null)
			{
				args.Add(setArg);
			}
		}
	}
	public TextData()
	{

	}
	public TextData(IEnumerable<TextLineData> setTextLines)
	{
		_textLineList = setTextLines.ToList();
	}

	public TextData(string textSource)
	{
		// Splitting on both '\n' and '\r' leaves an empty entry for each CRLF pair; the later
		// empty-line filter removes these.
		List<string> textLines = textSource.Split('\n', '\r').ToList();
		List<_ParseElement> parseElementList = _ConvertToParseElement(textLines).ToList();
		_textLineList = parseElementList.Select(x => new TextLineData(x.name, x.args)).ToList();
	}

	List<_ParseElement> _ConvertToParseElement(List<string> textLines)
	{
		List<_ParseElement> textLineList = new List<_ParseElement>();
		IEnumerable<string> enableLines = textLines.
											Where
											(
												(line) =>
												{
													// A line is a comment when its first character after
													// spaces, full-width spaces or tabs is ';'.
													if (Regex.Match(Regex.Replace(line, "^[ 　\t]*", ""), "^;").Success)
													{
														//コメント部分
														return false;
													}
													return true;
												}
											);
		List<string> enableTextLines =enableLines
											.Select((line) =>
											{
												line = Regex.Replace(line, "^[ 　\t]*", "");
												line = Regex.Replace(line, "[ 　\t]*$", "");
												return line;
											})
											.Where((line) =>
											{
												return !string.IsNullOrEmpty(line);
											})
											.ToList();

		enableTextLines.ForEach((line) =>
		{
			// Each line's pieces are appended in order, so the result keeps the source order
			// across lines.
			textLineList = textLineList.Concat(_ConvertToParseElement(line)).ToList();
		});
		return textLineList;
	}
	//テキスト行解析
	List<_ParseElement> _ConvertToParseElement(string textLine)
	{
		List<_ParseElement> textLineList = new List<_ParseElement>();
		string line = Regex.Replace(textLine, "^[ 　\t]*", "");
		line = Regex.Replace(line, "[ 　\t]*$", "");

		if (string.IsNullOrEmpty(line))
		{
			return textLineList;
		}
		// For example, 'ab[x]cd' gives Default 'ab', tag x, then Default 'cd'; i is moved to the
		// end of each piece and the loop increment steps past it.
		for (int i = 0; i < line.Length; i++)
		{
			if (line[i] == '[')
			{
				//タグ開始
				int tagEnd = line.Substring(i).IndexOf(']');
				// tagEnd is an offset from i. With no ']', the rest of the line, including the
				// '[', becomes one Default piece and the line ends.
				if (tagEnd == -1)
				{
					//終了タグなし
					textLineList.Add(new _ParseElement("Default", line.Substring(i)));
					break;
				}
				//ここからタグ解析
				string tagElement = line.Substring(i, tagEnd + 1);
				textLineList.Add(_ParseTag(tagElement));
				// Moving i by tagEnd lands on ']', and the loop increment moves past it.
				i += tagEnd;
			}
			else
			{
				//タグ開始地点探索
				int nextTagStart = line.Substring(i).IndexOf('[');

				if (nextTagStart == -1)
				{
					//タグなし
					nextTagStart = line.Length - i;
				}
				textLineList.Add(new _ParseElement("Default", line.Substring(i, nextTagStart)));
				// The -1 offsets the loop increment so i lands on the next '['.
				i += nextTagStart - 1;
			}
		}
		return textLineList;
	}

	_ParseElement _ParseTag(string tagElement)
	{
		tagElement = Regex.Replace(tagElement, "^[[]", "");
		tagElement = Regex.Replace(tagElement, "[]]$", "");
		// The name ends at the first '(', else at the first space, else at the end. For example,
		// 'wait(1, 2)' gives name 'wait' and the arguments '1' and '2'.
		int elementBorder = tagElement.IndexOf("(");
		if (elementBorder == -1)
		{
			elementBorder = tagElement.IndexOf(" ");
		}
		if (elementBorder == -1)
		{
			elementBorder = tagElement.Length;
		}

		string elementName = tagElement.Substring(0, elementBorder);

		string variableElement = tagElement.Substring(elementBorder);
		List<string> argments = new List<string>();
		// A name followed by nothing, or only by whitespace, gets no arguments.
		if (Regex.Match(variableElement, "^[ 　\t]*$").Success || variableElement.Length == 0)
		{
			//空要素
		}
		else
		{
			variableElement = Regex.Replace(variableElement, "^[ 　\t]*", "");
			variableElement = Regex.Replace(variableElement, "[ 　\t]*$", "");
			// Only a parenthesised list is read. In 'tag x', the 'x' is dropped and the tag has no
			// arguments.
			if (variableElement[0] == '(')
			{
				//リストあり
				int listEnd = variableElement.IndexOf(")");
				if (listEnd == -1)
				{
					// With no closing ')', the error is logged and the tag is returned with an
					// empty argument list.
					Debug.LogError("command<" + elementName + ">" + " の変数定義が不正です<" + tagElement + ">");
					return new _ParseElement(elementName, argments);
				}
				variableElement = variableElement.Substring(0, listEnd);
				variableElement = Regex.Replace(variableElement, "^[(]", "");
				variableElement = Regex.Replace(variableElement, "[)]$", "");
				variableElement = Regex.Replace(variableElement, "^[ 　@\t]*", "");
				variableElement = Regex.Replace(variableElement, "[ 　@\t]*$", "");
				// Full-width commas become ASCII commas before the split. Each argument is then
				// trimmed of spaces, full-width spaces, tabs and '@'.
				variableElement = StringExtensions.ReplaceAll(variableElement, "，", ",");
				variableElement.Split(',').ToList()
				.ForEach((argmentString) =>
					{
						argmentString = Regex.Replace(argmentString, "^[ 　@\t]*", "");
						argmentString = Regex.Replace(argmentString, "[ 　@\t]*$", "");
						argments.Add(argmentString);
					}
				);
			}
		}

		return new _ParseElement(elementName, argments);
	}
}
