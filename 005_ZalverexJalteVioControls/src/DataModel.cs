/*
 * Builds a tree of captioned Model items and exposes its top level through an
 * ObservableCollection, so bound views see added items. The tree is either a fixed three-level
 * sample made in the constructor or one read recursively from XML by BindModels.
 */
namespace Zalverex.JalteVio.Controls
{
    using System.Collections.ObjectModel;
    using System.Xml;
    using System.ComponentModel;

    public class DataModel : INotifyPropertyChanged
    {
        public ObservableCollection<Model> models;

        /// <summary>
        /// Creates a chain of three nested captions, with WPF at the bottom under User Interface,
        /// and adds only the top item to models.
        /// </summary>
        public DataModel()
        {
            this.models = new ObservableCollection<Model>();
            Model model = new Model() { Caption = "WPF" };
            Model nestedModel = new Model() { Caption = "User Interface" };
            nestedModel.Models.Add(model);

            Model subModel = new Model() { Caption = "Syncfusion Essential Studio" }; 
            subModel.Models.Add(nestedModel);
            this.models.Add(subModel);
        }

        public ObservableCollection<Model> Models
        {
            get { return this.models; }
            set { this.models = value; }
        }

        /// <summary>
        /// Works depth-first: each node's Name attribute becomes a Model caption, its children fill
        /// that Model's Models, and the finished Model is then appended to modelList. Every visited
        /// node needs a Name attribute; text or whitespace nodes have no Attributes collection, so
        /// they cannot be read here.
        /// </summary>
        public void BindModels(XmlNode root, ObservableCollection<Model> modelList)
        {
            string name = root.Attributes["Name"].Value;
            Model model = new Model() { Caption = name };
            foreach (XmlNode child in root.ChildNodes)
            {
                BindModels(child, model.Models);
            }
            modelList.Add(model);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name only when a handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyname)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
    }
}
