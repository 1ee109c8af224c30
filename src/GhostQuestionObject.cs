/*
 * Serializable question holding dialogue text and the correct CallSelectType answer. The serif
 * property splits the text into blocks at blank or whitespace-only lines, each line in a block
 * ending in a newline.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GhostQuestionObject
{
    [SerializeField, TextArea(1, 99)]
    private string _serif = string.Empty;

	[SerializeField]
	private CallSelectType _correntAnswer = default;
    public List<string> serif
    {
        get
        {
            var splitSerif = _serif.Split('\n');
            var serifList = new List<string>();
            var serif = string.Empty;
            foreach (var line in splitSerif)
            {
                if (string.IsNullOrEmpty(line) || string.IsNullOrWhiteSpace(line))
                {
                    serifList.Add(serif);
                    serif = string.Empty;
                }
                else
                {
                    serif += line + '\n';
                }
            }
            if (!string.IsNullOrEmpty(serif))
            {
                serifList.Add(serif);
            }

            // Example: "A\nB\n\n\nC" yields "A\nB\n", an empty entry from the second blank line,
            // and "C\n"; the filter drops the empty one.
            return serifList.Where(m => !string.IsNullOrEmpty(m))
                .Where(m => !string.IsNullOrWhiteSpace(m))
                .ToList();
		}
    }
	public CallSelectType correntAnswer => _correntAnswer;
}
