/*
 * A serializable holder of four paging integers with no logic of its own; each starts at 0.
 */
using System;

namespace Core.Model
{
    /// <summary>分頁使用物件</summary>
    [Serializable]
    public class PageBar
    {
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        public int ItemsCount { get; set; }
        public int SelectedIndex { get; set; }
    }
}
