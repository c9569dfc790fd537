namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// Position and size are read-only. Changes are made through the owning collection.
    /// </summary>
    public interface IShape
    {
        /// <summary>
        /// Removes the shape from its slide or layout. Later use of this instance depends on the
        /// implementation.
        /// </summary>
        void Delete();
        float Height { get; }
        int Id { get; }
        float Left { get; }
        float Top { get; }

        //ITags collection help to identify what the shape created by and what kind of is it, the user can traverse these tags
        //to get the information they want
        ITags Tags { get; }
        
        bool Visible { get; }
        float Width { get; }
    }
}
