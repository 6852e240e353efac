/*
 * Turns base64 text or a content URI into an Android Bitmap, and stretches an ImageView along one
 * axis to match a bitmap's aspect ratio.
 */
using System;
using Android;
using Android.Provider;
using Android.Graphics;
using Android.Net;
using Android.Content;
using Android.App;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Util;
using Android.Widget;

namespace Tools
{
    static class ImageTools
    {
        public static Bitmap Base64ToBitmap(string base64Image)
        {
            try
            {
                // Drops the first 22 characters before decoding; a null or shorter string throws,
                // which lands in the catch and yields null.
                byte[] decodedString = Base64.Decode(base64Image.Remove(0,22), Base64Flags.Default);
                return BitmapFactory.DecodeByteArray(decodedString, 0, decodedString.Length);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                return null;
            }
        }

        public static Bitmap GetBitmap(Context context, Android.Net.Uri uriImage)
        {
            return MediaStore.Images.Media.GetBitmap(context.ContentResolver, uriImage);
        }

        public static void ResizeViewFromImage(Bitmap image, ImageView imageView)
        {
            // Starts from the view's current size and replaces only one dimension; a square bitmap
            // matches neither branch and leaves the view unchanged.
            Android.Views.ViewGroup.LayoutParams layoutContainer = new Android.Widget.FrameLayout.LayoutParams(imageView.Width, imageView.Height);
            if (image.Height > image.Width)
            {
                // The ratio is kept in hundredths: a 300x200 image gives 150, a 500x200 image 250.
                int newScaling = image.Height*100/image.Width;
                int newHeight = imageView.Width*newScaling/100;
                layoutContainer.Height = newHeight;
                imageView.LayoutParameters = layoutContainer;
            }
            else if (image.Height < image.Width)
            {
                // Landscape case: a 300x200 image gives 150, so a view 400 high becomes 600 wide.
                int newScaling = image.Width*100/image.Height;
                int newWidth = imageView.Height*newScaling/100;
                layoutContainer.Width = newWidth;
                // Here the existing layout parameters are edited in place instead of being
                // replaced.
                imageView.LayoutParameters.Height = layoutContainer.Height;
                imageView.LayoutParameters.Width = layoutContainer.Width;

            }
        }
    }
}
