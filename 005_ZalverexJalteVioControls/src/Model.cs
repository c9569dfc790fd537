namespace Zalverex.JalteVio.Controls
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// One captioned item of a DataModel tree.
    /// </summary>
    public class Model
    {
        private readonly ObservableCollection<Model> models = new ObservableCollection<Model>();

        public string Caption { get; set; }

        public ObservableCollection<Model> Models
        {
            get { return this.models; }
        }
    }
}
