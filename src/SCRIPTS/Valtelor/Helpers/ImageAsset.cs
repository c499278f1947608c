/*
 * Image form of ValtelorAsset. It copies inspector-assigned default and actual textures into the
 * base data slots when reading, encodes textures to PNG for storage, and swaps in the texture from
 * a finished request. Textures that are replaced, or cleared with delete, are destroyed so earlier
 * ones are released.
 */
using System;
using UnityEngine;

namespace Valtelor
{
    /// <summary>
    /// This class extends the ValtelorAsset to include Texture2D Data and Caching support
    /// </summary>
    [Serializable]
    public class ImageAsset : ValtelorAsset
    {
        public Texture2D defaultImage;
        public Texture2D actualImage;

        public ImageAsset() : this(string.Empty) { }

        public ImageAsset(string url) : base(url)
        {
            // Matches the PNG encoding used in ConvertDataToByteArray.
            fileExtension = "png";
        }

        public string imageURL
        {
            get { return dataURL; }
            set { dataURL = value; }
        }

        public Texture2D GetImage()
        {
            // The serialized textures fill the base slots only when those slots are empty, so data
            // already set from a request wins.
            if (actualData == null && actualImage != null)
                actualData = actualImage;

            if (defaultData == null && defaultImage != null)
                defaultData = defaultImage;

            return (Texture2D)base.GetData();
        }

        public override byte[] ConvertDataToByteArray(object obj)
        {
            Texture2D tex = (Texture2D)obj;

            byte[] bts = null;
            // A null texture yields null instead of bytes.
            if (tex != null)
            {
                bts = tex.EncodeToPNG();
            }
            return bts;
        }

        public override void SetDataFromRequest(APIRequest request)
        {
            Texture2D newImage = request.ResponseTexture;
            newImage.name = imageURL;

            // Clear the Actual Data
            if (actualData != null)
            {
                // The previous textures are destroyed before replacement. Afterwards actualData
                // and actualImage point to the same new texture.
                UnityEngine.GameObject.Destroy((Texture2D)actualData);
                actualData = null;
            }
            if (actualImage != null)
            {
                UnityEngine.GameObject.Destroy(actualImage);
                actualImage = null;
            }

            actualData = newImage;
            actualImage = newImage;
        }

        public override void ClearData()
        {
            base.ClearData();
            // Drops references without destroying the textures; ClearData(true) destroys
            // actualImage.
            actualImage = null;
            defaultImage = null;
        }

        public void ClearData(bool delete)
        {
            base.ClearData();
            // DestroyImmediate frees the texture at once instead of at the end of the frame.
            if (delete && actualImage != null) UnityEngine.GameObject.DestroyImmediate(actualImage);
            actualImage = null;
            defaultImage = null;
        }
    }
}
