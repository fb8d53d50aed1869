/*
 * Base for renderers that share one column template list, which is created on first access and
 * then filled by the derived builder methods.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace QuaraNo.Cms.Html
{
    public abstract class AutoLoadMoreRendererBase
	{
        protected AutoLoadMoreRendererBase()
        {
        }

		List<AutoLoadMoreTemplateItemModel> _template;
		/// <summary>
		/// Never returns null, and every read gets the same list.
		/// </summary>
		public List<AutoLoadMoreTemplateItemModel> Template => _template != null ? _template : (_template = new List<AutoLoadMoreTemplateItemModel>());
    }
}
