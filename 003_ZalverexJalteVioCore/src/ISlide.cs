namespace Zalverex.JalteVio.Core
{
    /// <summary>
    /// The interface define a ppt page 
    /// </summary>
    public interface ISlide
    {
        /// <summary>
        /// Export the slide to a image file
        /// </summary>
        /// <param name="filePath">The image file path</param>
        /// <param name="filterName">The image file type</param>
        /// <param name="width">The width use to export</param>
        /// <param name="height">The height use to export</param>
        /// <param name="removeBackground">
        /// Remove the slide background when export if removeBackground is true.
        /// (By default, when export a image, the background is the system default color, this is usually a black background, 
        /// set removeBackground to true will export the image with transparent background)
        /// </param>
        void Export(string filePath, string filterName, int width, int height, bool removeBackground);
        /// <summary>
        /// Change or get the custom layout of the slide
        /// </summary>
        ILayout CustomizedLayout { get; set; }
        /// <summary>
        /// Check whether the slide is hidden in presentation
        /// </summary>
        bool IsHidden { get; }
        /// <summary>
        /// Select the slide in PowerPoint
        /// </summary>
        void Select();
        /// <summary>
        /// Get all hyper link collection inserted in customized placeholders
        /// </summary>
        IHyperLinks LinksInCustomizedLayout { get; }
        /// <summary>
        /// Get all hyper link collection inserted in master layout placeholders
        /// </summary>
        IHyperLinks LinksInMaster { get; }
        /// <summary>
        /// Get all hyper link collection inserted in the slide
        /// </summary>
        IHyperLinks LinksInSlide { get; }
        /// <summary>
        /// Get all shapes collection in the slide
        /// </summary>
        IShapes Shapes { get; }
        /// <summary>
        /// Get slide ID
        /// </summary>
        int SlideID { get; }
        /// <summary>
        /// Get the order number of the slide in presentation
        /// </summary>
        int SlideIndex { get; }
        /// <summary>
        /// Tags help to identify what the slide is created by and what kind of is it, the user can travels theses tags to get the information they want
        /// </summary>
        ITags Tags { get; }
    }
}
