/*
 * View contracts tying chapter models to scene GameObjects, plus a selectable variant exposing its
 * button.
 */
using System.Collections.Generic;
using Telephone.ChapterHistory.Model;
using UnityEngine;

namespace Telephone.ChapterHistory.View {
    /// <summary>
    /// Named like the model interfaces; here unqualified names resolve to these.
    /// </summary>
    public interface IChapterGroup {
        IReadOnlyList<Chapter> modelList { get; }
        GameObject gameObject { get; }
    }

    public interface IChapter {
        Chapter model { get; }
        bool enabled { get; set; }
        GameObject gameObject { get; }
    }

    public interface ISelectableChapter : IChapter {
        SighUIButton button { get; }
    }
}
