namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// Tag collection, this help to identify who created the slide or element, what state it is etc, the client program can traverse these tags
    /// which providing a communitcation mechanizem amount Plug-ins
    /// </summary>
    public interface ITags
    {
        /// <summary>
        /// Adds a name and value pair. How a duplicate name is handled is up to the implementation.
        /// </summary>
        void Add(string name, string value);
        /// <summary>
        /// Get the tag name with the index
        /// </summary>
        /// <param name="index">The order number of tag</param>
        /// <returns>The name of the tag</returns>
        string GetName(int index);
        /// <summary>
        /// Get value of the tag
        /// </summary>
        /// <param name="index">The order number of the tag</param>
        /// <returns>The tag text value string</returns>
        string GetValue(int index);
        /// <summary>
        /// Get value base on the tag name
        /// </summary>
        /// <param name="name">The name of the tag</param>
        /// <returns>The value of the tag</returns>
        string GetValue(string name);
        /// <summary>
        /// Delete tag
        /// </summary>
        /// <param name="name">The tag name want to delete</param>
        void Delete(string name);

        /// <summary>
        /// The tag collection count number
        /// </summary>
        int Count { get; }
    }
}
