/*
 * Fills a patch row or detail layout from a Patch. Each optional view is looked up by id and
 * skipped when the layout lacks it, so one method serves several layouts. It first resets
 * visibility, because a reused view may still show the previous patch. Then it starts the image
 * download. When the download succeeds, GetBitmap fetches the same URL again in the background and
 * blurs it with Blur into the blur view's background. After that the method fills the name, author
 * and clickable tags, and renders the description HTML in a WebView.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V8.Renderscript;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Color = Android.Graphics.Color;

namespace bellavel
{
    public class PatchMapper
    {
        /// <summary>
        /// Shrinks the image by scale and then runs RenderScript's intrinsic blur on the small
        /// copy. For example, scale 0.1 turns an 800x600 image into 80x60. RenderScript accepts
        /// radii above 0 and up to 25.
        /// </summary>
        static Bitmap Blur(Context context, Bitmap image, float scale, float radius) {
            var width = (int) Math.Round(image.Width * scale);
            var height = (int) Math.Round(image.Height * scale);
            var scaledImage = Bitmap.CreateScaledBitmap(image, width, height, false);
            // A separate copy is made so the output allocation writes to a different bitmap than
            // the one being read.
            var bitmap = Bitmap.CreateBitmap(scaledImage);
            var rs = RenderScript.Create(context);
            // U8_4 means four unsigned bytes per pixel, which matches ARGB_8888 bitmaps.
            var input = ScriptIntrinsicBlur.Create(rs, Element.U8_4(rs));
            var inAlloc = Allocation.CreateFromBitmap(rs, scaledImage);
            var outAlloc = Allocation.CreateFromBitmap(rs, bitmap);
            input.SetRadius(radius);
            input.SetInput(inAlloc);
            // ForEach writes the blurred pixels into outAlloc, and CopyTo then moves them into the
            // returned bitmap.
            input.ForEach(outAlloc);
            outAlloc.CopyTo(bitmap);
            // The RenderScript context and its allocations hold native memory until destroyed.
            inAlloc.Destroy();
            outAlloc.Destroy();
            input.Destroy();
            rs.Destroy();
            return bitmap;
        }

        /// <summary>
        /// Runs only from inside the RunOnUiThread callback in Map. The code after the await
        /// therefore resumes on the UI thread, where the view may be changed. Because the method is
        /// async void, the caller does not wait for it, and a later Map call can reuse the row
        /// first.
        /// </summary>
        static async void GetBitmap(MainActivity activity, string url, View blur, CustomImageView imageView) {
		    Bitmap bitmap;
		    try {
		        bitmap = await Task.Run(() => {
		            // Picasso's Get blocks until the image is loaded, so it runs inside Task.Run
		            // and not on the UI thread.
		            var custom = MainActivity.picasso.Load(url).Get();
		            return Blur(activity, custom, 0.1f, 5);
		        });
		    } catch (Exception) {
		        // A failed download leaves the row without its blurred background.
		        return;
		    }
		    // A row recycled for another patch meanwhile keeps its own background.
		    if (blur != null && imageView.pathInServer == url) {
		        blur.Background = new BitmapDrawable(activity.Resources, bitmap);
		        blur.Visibility = ViewStates.Visible;
		    }
		}
        /// <summary>
        /// Must run on the UI thread, because it changes views directly.
        /// </summary>
        public static void Map(MainActivity activity, View view, Patch patch)
        {
            var client = activity.BellaVel();
            var image = patch.Image;
            var imageStamp = patch.ImageStamp;
            var patchName = patch.Name;
            var patchAuthor = patch.Author;
            var patchDescription = patch.Description;
            
            var placeholder = view.FindViewById<View>(Resource.Id.patch_image_placeholder);
            
            var blur = view.FindViewById<View>(Resource.Id.blur);
            if (blur != null) {
                // The blur layer stays hidden until GetBitmap has a background ready for it.
                blur.Visibility = ViewStates.Gone;
                blur.HorizontalFadingEdgeEnabled = true;
                blur.VerticalFadingEdgeEnabled = true;
                blur.SetFadingEdgeLength(10);
            }
            
            var fade = view.FindViewById<View>(Resource.Id.fade);
            if (fade != null)
            {
                fade.Visibility = ViewStates.Gone;
            }


            var image_container = view.FindViewById<View>(Resource.Id.image_container);
            if (image_container != null) {
                image_container.Visibility = ViewStates.Visible;
            }
            
            var imageView = view.FindViewById<CustomImageView>(Resource.Id.patchImage);
            if (imageView != null) {
                // Clearing the URL means that, until a new image is requested, a blur still
                // pending for an earlier patch fails the URL check in GetBitmap.
                imageView.pathInServer = null;
                imageView.Visibility = ViewStates.Gone;
                if (image != null) {
                    var progress = view.FindViewById<ProgressBar>(Resource.Id.patch_image_progress);
                    if (progress != null) {
                        ButtonsCreator.SetSpinnerColor (progress, activity.Resources);
                    }
                                   
                    var url = "http://" + image + "?" + imageStamp;
                    placeholder.Visibility = ViewStates.Visible;
                    imageView.SetImageFromServer(url, client, (success) => {
                        // View changes are posted with RunOnUiThread, so this callback may be
                        // invoked from any thread.
                        activity?.RunOnUiThread(() => {                        
                            placeholder.Visibility = ViewStates.Gone;                            
                            if (success)
                            {
                                imageView.Visibility = ViewStates.Visible;
                                if (blur != null) {
                                    if (fade != null) {
                                        fade.Visibility = ViewStates.Visible;
                                    }
                                    
                                    // The blur is requested only after the main image has loaded,
                                    // and it reuses the same URL.
                                    GetBitmap(activity, url, blur, imageView);
                                }
                            }
                            else
                            {
                                // A failed download hides the whole image area and not just the
                                // picture.
                                if (image_container != null)
                                {
                                    image_container.Visibility = ViewStates.Gone;
                                }
                                imageView.Visibility = ViewStates.Gone;
                            }
                        });
                    });
                }
                else {
                    placeholder.Visibility = ViewStates.Gone;
                    if (image_container != null)
                    {
                        image_container.Visibility = ViewStates.Gone;
                    }
                }
            }
            
            view.FindViewById<TextView>(Resource.Id.patchName)?.SetText(patchName, TextView.BufferType.Normal);
            
            var author = view.FindViewById<TextView>(Resource.Id.patchAuthor);
            if (author != null)
            {
                // A null or empty author is shown as the anonymous string resource.
                if (patchAuthor != null && patchAuthor.Length > 0)
                {
                    author.Text = patchAuthor;
                } else {
                    author.SetText(Resource.String.anonymous);
                }
            }

            var tags = view.FindViewById<TextView>(Resource.Id.patchTags);
            var tagsArray = patch.Tags;
            if (tags != null) {
                var category = patch.CategoryName;
                // Example: category "Synth" and tags ["a", "bb"] give "Synth: a, bb". The category
                // span covers 0 to 6 ("Synth:"), the first tag " a" covers 6 to 8, and ", bb"
                // covers 8 to 12. Each span includes its leading delimiter. Without a category the
                // text is "a, bb".
                if (tagsArray != null && tagsArray.Count > 0) {
                    // Without LinkMovementMethod, the ClickableSpans would not receive taps.
                    tags.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                    var formatted = new SpannableStringBuilder();
                    if (category != null && category.Length > 0) {
                        category += ":"; 
                    } else {
                        category = "";
                    }
                    formatted.Append(category);
                    formatted.SetSpan(new TextAppearanceSpan(view.Context, Resource.Style.patch_category), 0, category.Length, SpanTypes.User);

                    var start = category.Length;
                    string delim = " ";
                    if (category.Length == 0) {
                        delim = "";
                    }
                    foreach (var tag in tagsArray) {
                        var replacement = delim + tag;
                        formatted.Append(replacement);
                        formatted.SetSpan(new TextAppearanceSpan(view.Context, Resource.Style.patch_tag), start, start + replacement.Length, SpanTypes.User);
                        var clickableSpan = new ActionClickableSpan();
                        // Each foreach iteration captures its own tag, so each span searches for
                        // its own tag.
                        clickableSpan.Click += v => {
                            // The category is resolved when the tag is clicked, not when the row
                            // is mapped, and the search runs only if the category is valid.
                            var found_category = activity.Data.CategoryById(patch.CategoryId);
                            if (found_category.Valid) {
                                activity.SearchInCategory(found_category.Id, found_category.Name, tag);
                            }
                        };
                        formatted.SetSpan(clickableSpan, start, start + replacement.Length, SpanTypes.User);
                        delim = ", ";
                        start += replacement.Length;
                    }
                    tags.SetText(formatted, TextView.BufferType.Spannable);
                    tags.Visibility = ViewStates.Visible;
                    // Setting a movement method makes the TextView focusable, and these two lines
                    // turn that off again.
                    tags.Focusable = false;
                    tags.FocusableInTouchMode = false;
                } else {
                    // With no tags, the category is shown plainly without the colon, and if there
                    // is no category either, the view is hidden.
                    if (category != null && category.Length > 0) {
                        tags.Visibility = ViewStates.Visible;
                        tags.Text = category; 
                    } else {
                        tags.Visibility = ViewStates.Gone;
                    }
                    
                }
            }
            
            var description = view.FindViewById<WebView>(Resource.Id.patchWebView);
            if (description != null) {
                description.SetBackgroundColor(Color.Transparent);

                // The style resource holds a ":body" placeholder. The description is inserted
                // first, so its own tables also get wrapped in a horizontally scrolling div. Only
                // a bare "<table>" tag with no attributes is matched. A null description just
                // removes the placeholder.
                var data = activity.GetString(Resource.String.description_style);
                data = data.
                    Replace(":body", patchDescription).
                    Replace("</table>", "</table></div>").
                    Replace("<table>", "<div style=\"overflow-x: scroll\"><table>");
                // With this base URL, relative references in the HTML resolve to files in the
                // app's assets.
                var baseUrl = "file:///android_asset/";
                description.LoadDataWithBaseURL (baseUrl, data, "text/html", "UTF-8", "");
            }
        }
        
        /// <summary>
        /// Relies on an explicit conversion from JToken to Patch.
        /// </summary>
        public static void Map(MainActivity activity, View view, Newtonsoft.Json.Linq.JToken patchToken)
        {
            Map (activity, view, (Patch)patchToken);
        }
    }
    
    /// <summary>
    /// Forwards a tap to the Click delegate and does nothing if no delegate is attached. The empty
    /// UpdateDrawState skips ClickableSpan's default link colour and underline, so the
    /// TextAppearanceSpan styling stays visible.
    /// </summary>
    class ActionClickableSpan : ClickableSpan {
        public Action<View> Click;

        public override void OnClick(View widget) {
            Click?.Invoke(widget);
        }

        public override void UpdateDrawState(TextPaint ds) {
        }
    }
}
