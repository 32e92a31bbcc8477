/*
 * Chooses the icon images shown for tags, loaded by pack URI from the application's Pictures
 * resources in small, medium and large variants. TagImageProviders holds one shared
 * TagIconProvider instance. GetTagImage picks the picture for a tag and appends a size suffix from
 * GetSizeSuffix, and GetTagImages collects all three sizes.
 */
using System;
using System.Linq;
using PrireRia;
using System.Windows.Media.Imaging;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public static class TagImageProviders
    {
        public static TagIconProvider TagIconProvider = new TagIconProvider();

    }

    public class TagIconProvider
    {
        public enum ImageSize { SMALL = 0, MEDIUM, LARGE };

        /// <summary>
        /// Returns the cogs picture in all three sizes, indexed in the same order as the ImageSize
        /// values 0 to 2.
        /// </summary>
        static public BitmapImage[] GetParameterTagImages()
        {
            Uri metImageUri = new Uri("Pack://application:,,,/Pictures/Cogs-Small.png");
            Uri metImageUri2 = new Uri("Pack://application:,,,/Pictures/Cogs-Medium.png");
            Uri metImageUri3 = new Uri("Pack://application:,,,/Pictures/Cogs-Large.png");

            return new BitmapImage[3] { new BitmapImage(metImageUri), new BitmapImage(metImageUri2), new BitmapImage(metImageUri3) };
        }

        /// <summary>
        /// A null tag gets the closed folder picture, a name containing $Parameter gets the cogs,
        /// and any other tag gets the needle gauge. For example, a MEDIUM request for a parameter
        /// tag loads Cogs-Medium.png.
        /// </summary>
        public BitmapImage GetTagImage(PrireRia.ISS.WPFIssTag tag, TagIconProvider.ImageSize size = ImageSize.SMALL)
        {
            BitmapImage rootImage = null;
            String sizeSuffix = GetSizeSuffix(size);
            
            if (tag == null)
            {
                Uri rootImageUri = new Uri("Pack://application:,,,/Pictures/Windows/FolderClosed" + sizeSuffix + ".png");
                rootImage = new BitmapImage(rootImageUri);
            } else if (tag.Name.Contains("$Parameter"))
            {
                Uri folderImageUri = new Uri("Pack://application:,,,/Pictures/Cogs" + sizeSuffix + ".png");
                rootImage = new BitmapImage(folderImageUri);
            } else
            {
                Uri folderImageUri = new Uri("Pack://application:,,,/Pictures/NeedleGuage" + sizeSuffix + ".png");
                rootImage = new BitmapImage(folderImageUri);            
            }

            return rootImage;
        }

        public BitmapImage[] GetTagImages(PrireRia.ISS.WPFIssTag tag)
        {
            // Calls go through the shared instance in TagImageProviders, and each call builds
            // three new BitmapImage objects.
            return new BitmapImage[3] { TagImageProviders.TagIconProvider.GetTagImage(tag, TagIconProvider.ImageSize.SMALL), TagImageProviders.TagIconProvider.GetTagImage(tag, TagIconProvider.ImageSize.MEDIUM), TagImageProviders.TagIconProvider.GetTagImage(tag, TagIconProvider.ImageSize.LARGE) };
        }

        private string GetSizeSuffix(TagIconProvider.ImageSize size)
        {
            // An ImageSize value outside the three named ones keeps this default, so the file name
            // gets no suffix.
            string sizeSuffix = string.Empty;

            switch (size)
            {
                case TagIconProvider.ImageSize.LARGE:
                    sizeSuffix = "-Large";
                    break;
                case TagIconProvider.ImageSize.MEDIUM:
                    sizeSuffix = "-Medium";
                    break;
                case TagIconProvider.ImageSize.SMALL:
                    sizeSuffix = "-Small";
                    break;
            }

            return sizeSuffix;
        }
    }
}
