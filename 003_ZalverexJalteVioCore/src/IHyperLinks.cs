using System.Linq;

namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// The interface define the hyper link collections that inserted in slide
    /// There are three level under slide- master holder, layout holder and slide holder
    /// The hyper in this level can be preserved from which level
    /// </summary>
    public interface IHyperLinks
    {
        /// <summary>
        /// Valid indexes run from 0 to LinkCount minus 1 unless the implementation says otherwise.
        /// </summary>
        IHyperLink GetHyperLink(int index);
        int LinkCount { get; }
    }
}
