/*
 * Hosts the event map, the event information page and the contacts page as fragments nested in the
 * main activity. Each fragment inflates its layout, then runs Init at once if its
 * Application.LoadingStates flag is already set. Otherwise it shows the shared progress dialog,
 * subscribes Init to the matching loaded event and unsubscribes in OnDestroy. The map fragment
 * fills an area spinner from Application.mapInfo; each selection stores the index in the static
 * selectedArea and replaces the drawing view with a new GestureRecognizerView. That view pans,
 * zooms and draws the area with its stands and meeting points, and a tap inside a stand opens a
 * Dialog_StandInfo built from the same shared map data.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using DataClasses;
using Firebase.Iid;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace TaltaTra
{
    public partial class MainScreen : Activity
    {
        #region Find fragment
        public partial class Find : Android.App.Fragment
        {
        }
        #endregion

        #region Map Fragment
        /// <summary>
        /// Shows one area of the event map at a time; the static selectedArea and currentIMap are
        /// read by the nested view and dialogs instead of being passed to them.
        /// </summary>
        public class Map : Android.App.Fragment
        {
            #region Variables
            FrameLayout mapFrameLayout;
            /// <summary>
            /// Handed unchanged to each StandsListDialog, which passes it on to the stands adapter.
            /// </summary>
            List<Button> myButtons;
            bool buttonsDrawed = false;
            public View imageMap;
            View map;
            Bitmap imageBitmap = null;
            /// <summary>
            /// Index into Application.mapInfo.areaInfo for the area on screen. The spinner handler
            /// writes it, and the gesture view's constructor, drawing and hit test read it, as does
            /// StandsListDialog. Being static, it is shared by every Map instance and outlives the
            /// fragment.
            /// </summary>
            public static int selectedArea = 0;
            /// <summary>
            /// Points to the fragment whose Init ran last.
            /// </summary>
            public static Map currentIMap = null;
            TextView StandsListButton;
            ImageView IMAGEVIEW_PRUEBA;
            /// <summary>
            /// Cleared whenever a stand dialog is dismissed or its back button is pressed.
            /// </summary>
            public static bool popUpUp=false;
            public Spinner areaSpinner;
            View gestureView;
            #endregion

            #region Overriden methods
            /// <summary>
            /// Inflates the map layout and runs Init now if the map data has loaded. Otherwise it
            /// shows the activity's progress dialog and defers Init to the loaded event; Init hides
            /// the dialog when it runs.
            /// </summary>
            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
            {
                map = inflater.Inflate(Resource.Layout.fragment_map, container, false);
                if(Application.LoadingStates.EventMapLoaded)
                {
                    Init();
                }
                else
                {
                    Activity.RunOnUiThread(() =>
                    {
                        ((MainScreen)Activity).ProgressDialog.SetMessage("Loading info...");
                        ((MainScreen)Activity).ProgressDialog.Show();
                    });
                    // Init then runs when the loader raises the event, and OnDestroy removes this
                    // handler so a destroyed fragment is not initialised later.
                    Application.LoadingStates.OnEventMapLoaded += Init;
                }
                return map;
            }

            public override void OnDestroy()
            {
                base.OnDestroy();
                Application.LoadingStates.OnEventMapLoaded -= Init;
            }
            #endregion

            #region Methods
            /// <summary>
            /// Wires the stands-list button and the area spinner, then hides the progress dialog.
            /// The bool parameter only lets Init be attached to the loading event and is never
            /// read. Area names are added in areaInfo order, so a spinner position equals the
            /// areaInfo index later stored in selectedArea.
            /// </summary>
            void Init(bool result = true)
            {
                FrameLayout mapFL = map.FindViewById<FrameLayout>(Resource.Id.mapFrameLayout);
                StandsListButton = (TextView)map.FindViewById(Resource.Id.standsListButton);
                currentIMap = this;
                imageBitmap = Tools.ImageTools.Base64ToBitmap(Application.mapInfo.areaInfo[0].areaImage);
                Application.CurrentFragment = this;
                StandsListButton.Click += (sender, e) =>
                {
                    DialogFragment s = new StandsListDialog(Activity, myButtons);
                    s.Show(FragmentManager, "Share contact");
                };
                areaSpinner = map.FindViewById<Spinner>(Resource.Id.AreaSpinner);
                areaSpinner.Visibility = ViewStates.Visible;
                List<string> areaNames = new List<string>();
                for (int i = 0; i < Application.mapInfo.areaInfo.Count; i++)
                    areaNames.Add(Application.mapInfo.areaInfo[i].areaName);
                var adapter = new ArrayAdapter<string>(Context, Resource.Drawable.spinner_item, areaNames);
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                areaSpinner.Adapter = adapter;
                // The map view is built only here. Every selection clears the frame layout, stores
                // the position in selectedArea and constructs a new GestureRecognizerView. That
                // constructor reads selectedArea, so the assignment must come first. A fresh view
                // also starts with firstOpen false, which resets zoom and pan for each area.
                areaSpinner.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs x) =>
                {
                    if (mapFL.ChildCount > 0)
                        mapFL.RemoveAllViews();
                    selectedArea = x.Position;
                    mapFL.RemoveView(gestureView);
                    imageBitmap = Tools.ImageTools.Base64ToBitmap(Application.mapInfo.areaInfo[selectedArea].areaImage);
                    gestureView = new GestureRecognizerView(Context);
                    mapFL.AddView(gestureView);
                };
                // RunOnUiThread runs the hide on the UI thread whichever thread raised the loaded
                // event.
                Activity.RunOnUiThread(()=> ((MainScreen)Activity).ProgressDialog.Hide());
            }
            /// <summary>
            /// Opens the stand dialog for stand standId in area standFloor, in the argument order
            /// the dialog constructor expects; the loop body runs once because it ends in break.
            /// </summary>
            public void SelectStand(int standId, int standFloor)
            {
                while (true)
                {
                    DialogFragment s = new Dialog_StandInfo(standId, standFloor);
                    s.Show(MainScreen.currentActivity.FragmentManager, "Map stand");
                    break;
                }
            }
            #endregion

            #region Gesture recognizer
            /// <summary>
            /// Draws the selected area's image scaled by _scaleFactor and shifted by (_posX,
            /// _posY). It turns one-finger drags into pans, pinches into zoom and a touch-down into
            /// a stand hit test. OnDraw refreshes the offsets the hit test uses, so a touch is
            /// mapped with the values from the last draw.
            /// </summary>
            public class GestureRecognizerView : View
            {
                #region Variables
                Context context = null;
                private Activity _activity;
                /// <summary>
                /// Marks that no finger is tracked; Android pointer ids are zero or greater.
                /// </summary>
                static readonly int InvalidPointerId = -1;
                Drawable mapImage = null;
                /// <summary>
                /// Pinch handler that multiplies the running scale by each step's ratio and clamps
                /// it between the view's minimum and maximum. Example: scale 1.2 with limits 0.55
                /// and 3.05 and a step ratio of 3 gives 3.6, which is clamped to 3.05.
                /// </summary>
                class MyScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
                {
                    readonly GestureRecognizerView _view;

                    public MyScaleListener(GestureRecognizerView view)
                    {
                        _view = view;
                    }

                    public override bool OnScale(ScaleGestureDetector detector)
                    {
                        _view._scaleFactor *= detector.ScaleFactor;

                        if (_view._scaleFactor > _view._maximunScaleFactor)
                        {
                            _view._scaleFactor = _view._maximunScaleFactor;
                        }

                        if (_view._scaleFactor < _view._minimunScaleFactor)
                        {
                            _view._scaleFactor = _view._minimunScaleFactor;
                        }

                        // Redraws so OnDraw recomputes map size, pan limits and hit-test offsets
                        // for the new scale.
                        _view.Invalidate();
                        return true;
                    }
                }
                private readonly ScaleGestureDetector _scaleDetector;

                /// <summary>
                /// Id of the finger that drives panning. Down sets it to the first pointer, and
                /// PointerUp hands it to another finger when the tracked one lifts.
                /// </summary>
                int _activePointerId = InvalidPointerId;

                /// <summary>
                /// Last position of the tracked finger in view pixels; each Move pans by the
                /// difference from it.
                /// </summary>
                float _lastTouchX;
                float _lastTouchY;

                /// <summary>
                /// Top-left corner of the scaled image relative to the view. Move clamps it between
                /// the offsets and 0, which keeps the image covering the view when it is larger
                /// than the view.
                /// </summary>
                float _posX;
                float _posY;

                float containerHeight;
                float containerWidth;

                /// <summary>
                /// Lowest allowed _posX/_posY: view size minus scaled image size, recomputed in
                /// OnDraw. Example: a 500 px wide view and an 800 px wide scaled map give -300, so
                /// _posX ranges from -300 to 0.
                /// </summary>
                float xOffset = 0;
                float yOffset = 0;

                float widthOffset;
                float heightOffset;

                float mapHeight;
                float mapWidth;

                /// <summary>
                /// Distance in image pixels from the image's top/left edge to the view's top/left
                /// edge under the current pan and scale, that is minus pos divided by scale.
                /// </summary>
                float mapHeightOffset;
                float mapWidthOffset;

                /// <summary>
                /// How many image pixels the view's height/width covers at the current scale, that
                /// is container size divided by scale.
                /// </summary>
                float containerHeightOffset;
                float containerWidthOffset;

                /// <summary>
                /// Touch point converted to unscaled image pixels.
                /// </summary>
                float realYPos;
                float realXPos;

                /// <summary>
                /// Touch point as a fraction of the image size, with Y measured up from the bottom
                /// edge.
                /// </summary>
                float finalYPos;
                float finalXPos;

                /// <summary>
                /// Until the first OnDraw picks a fit-to-view scale, the pinch limits are 0 to 2.5.
                /// </summary>
                float _scaleFactor = 1.0f;
                float _minimunScaleFactor = 0.0f;
                float _maximunScaleFactor = 2.5f;

                Canvas mainCanvas;

                /// <summary>
                /// False until the first OnDraw has read the view size and chosen the initial
                /// scale; each new view starts false.
                /// </summary>
                bool firstOpen = false;

                protected Snackbar DeveloperSnackbar
                {
                    get { return Application.DeveloperSnackBar; }
                }

                /// <summary>
                /// Reads Application.mapInfo on every access, so the view sees whatever map data is
                /// currently loaded.
                /// </summary>
                CompleteMapInfo MapInfo
                {
                    get { return Application.mapInfo; }
                }
                #endregion

                #region Constructor
                /// <summary>
                /// Decodes the selected area's Base64 image once and sets its bounds to its
                /// intrinsic size, so one image pixel equals one canvas unit before scaling. Stand
                /// fractions are multiplied by these intrinsic sizes both in OnDraw and in the hit
                /// test.
                /// </summary>
                public GestureRecognizerView(Context _context) : base(_context, null, 0)
                {
                    mapImage = new BitmapDrawable(_context.Resources, Tools.ImageTools.Base64ToBitmap(MapInfo.areaInfo[MainScreen.Map.selectedArea].areaImage));
                    mapImage.SetBounds(0, 0, mapImage.IntrinsicWidth, mapImage.IntrinsicHeight);
                    _scaleDetector = new ScaleGestureDetector(_context, new MyScaleListener(this));

                    context = _context;
                    // Every touch goes first to the scale detector in InTouchEvent, then to the
                    // drag and tap handling.
                    Touch += InTouchEvent;
                }
                #endregion

                #region Methods
                void Initialize()
                {
                }

                /// <summary>
                /// Feeds each event to the pinch detector first, then acts on the masked action.
                /// Down records the finger and runs the hit test, Move pans, Up and Cancel stop
                /// tracking, and PointerUp moves tracking to another finger.
                /// </summary>
                public void InTouchEvent(object sender, Android.Views.View.TouchEventArgs touchEventArgs)
                {
                    var e = touchEventArgs.Event;
                    _scaleDetector.OnTouchEvent(e);

                    // Masking drops the pointer-index bits, so events from a secondary finger
                    // compare equal to their base actions.
                    switch (e.Action & MotionEventActions.Mask)
                    {
                        case MotionEventActions.Down:
                            {
                                _lastTouchX = e.GetX();
                                _lastTouchY = e.GetY();
                                _activePointerId = e.GetPointerId(0);

                                // Converts the touch from view pixels to image pixels using the
                                // offsets saved by the last OnDraw. The *100 and /100 cancel,
                                // leaving (touch minus pos) divided by scale. Example: scale 2,
                                // _posY -300 and a touch at y 100 give realYPos (300 + 100) / 2 =
                                // 200.
                                realYPos = mapHeightOffset + ((_lastTouchY * 100 / containerHeight) * containerHeightOffset / 100);
                                realXPos = mapWidthOffset + ((_lastTouchX * 100 / containerWidth) * containerWidthOffset / 100);

                                // The *100 and /100 cancel again: finalYPos is 1 minus realYPos
                                // over the image height, and finalXPos is realXPos over the image
                                // width. Continuing the example with an 800 px tall image, 200
                                // becomes 1 - 0.25 = 0.75.
                                finalYPos = ((mapImage.IntrinsicHeight - realYPos) * 100 / mapImage.IntrinsicHeight) / 100;
                                finalXPos = (realXPos * 100 / mapImage.IntrinsicWidth) / 100;

                                // Tests every stand of the area. Stand x, y, squareWidth and
                                // squareHeight are fractions of the image, and Y is compared in
                                // the flipped system, so the test amounts to y < 1 - finalYPos < y
                                // + squareHeight. Example: y 0.2 and height 0.1 give 0.7 < 0.75 <
                                // 0.8, a hit. The loop does not stop at a match, so overlapping
                                // stands each open a dialog. A touch exactly on an edge fails the
                                // strict comparisons.
                                for (int k = 0; k < MapInfo.areaInfo[MainScreen.Map.selectedArea].standInfo.Count; k++)
                                {
                                    if (finalXPos < MapInfo.areaInfo[MainScreen.Map.selectedArea].standInfo[k].x + MapInfo.areaInfo[MainScreen.Map.selectedArea].standInfo[k].squareWidth && finalXPos > MapInfo.areaInfo[MainScreen.Map.selectedArea].standInfo[k].x)
                                    {
                                        if (finalYPos > (1 - (MapInfo.areaInfo[MainScreen.Map.selectedArea].standInfo[k].y + MapInfo.areaInfo[MainScreen.Map.selectedArea].standInfo[k].squareHeight)) && finalYPos < (1 - MapInfo.areaInfo[MainScreen.Map.selectedArea].standInfo[k].y))
                                        {
                                            // Passes the stand index and then the area index, the
                                            // order the dialog constructor expects.
                                            DialogFragment s = new Dialog_StandInfo(k, MainScreen.Map.selectedArea);
                                            s.Show(MainScreen.currentActivity.FragmentManager, "Map stand");
                                        }
                                    }
                                }
                                break;
                            }

                        case MotionEventActions.Move:
                            {
                                // Reads the tracked finger's position, not always index 0, so a
                                // second finger does not make the map jump.
                                int pointerIndex = e.FindPointerIndex(_activePointerId);
                                float x = e.GetX(pointerIndex);
                                float y = e.GetY(pointerIndex);

                                // No panning while a pinch is in progress, but the last touch is
                                // still updated below, so the next pan starts from the finger's
                                // current position.
                                if (!_scaleDetector.IsInProgress)
                                {

                                    // The drag is applied only while the position is within its
                                    // limits, and the clamps below pull it back if the drag
                                    // overshot. When the image is smaller than the view the offset
                                    // is positive: no drag is applied, and the two clamps leave
                                    // the position at 0.
                                    if ((_posX <= 0 && _posX >= xOffset) && (_posY <= 0 && _posY >= yOffset))
                                    {
                                        float dx = x - _lastTouchX;
                                        float dy = y - _lastTouchY;

                                        _posX += dx;
                                        _posY += dy;

                                    }

                                    if (_posX < xOffset)
                                        _posX = xOffset;

                                    if (_posX > 0)
                                        _posX = 0;

                                    if (_posY < yOffset)
                                        _posY = yOffset;

                                    if (_posY > 0)
                                        _posY = 0;

                                    // Redraws at the new position; OnDraw also refreshes the
                                    // hit-test offsets.
                                    Invalidate();
                                };

                                _lastTouchX = x;
                                _lastTouchY = y;

                                break;
                            }


                        case MotionEventActions.Cancel:
                        case MotionEventActions.Up:
                            {
                                // A lifted last finger or a cancelled gesture ends tracking until
                                // the next Down.
                                _activePointerId = InvalidPointerId;
                                break;
                            }


                        case MotionEventActions.PointerUp:
                            {
                                // Extracts the index of the pointer that went up from the action
                                // bits.
                                int pointerIndex = ((int)e.Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
                                int pointerId = e.GetPointerId(pointerIndex);

                                if (pointerId == _activePointerId)
                                {
                                    // If the tracked finger lifted, tracking moves to pointer 0,
                                    // or to pointer 1 when pointer 0 is the one lifting. The last
                                    // position is reset to that finger so the pan does not jump.
                                    int newPointerIndex = pointerIndex == 0 ? 1 : 0;

                                    _lastTouchX = e.GetX(newPointerIndex);
                                    _lastTouchY = e.GetY(newPointerIndex);
                                    _activePointerId = e.GetPointerId(newPointerIndex);
                                }

                                break;
                            }
                    }
                }


                /// <summary>
                /// Computes the scaled size and pan limits, picks an initial fit scale on the first
                /// draw and saves the offsets the hit test needs. It then draws the image, the
                /// numbered stand rectangles and the meeting-point icons in image coordinates under
                /// one translate and scale.
                /// </summary>
                protected override void OnDraw(Canvas canvas)
                {
                    base.OnDraw(canvas);

                    mapHeight = mapImage.IntrinsicHeight * _scaleFactor;
                    mapWidth = mapImage.IntrinsicWidth * _scaleFactor;

                    // Pan limits for this frame. On the first draw the container size is still 0
                    // here; the Invalidate at the end triggers the next draw, which recomputes
                    // them.
                    yOffset = containerHeight - mapHeight;
                    xOffset = containerWidth - mapWidth;

                    mainCanvas = canvas;


                    // Runs once per view. It reads the view size and fits the image's shorter side
                    // to the view, plus 0.05; that scale becomes both the start and the minimum
                    // zoom, with the maximum 2.5 above it. The comparison uses sizes at the
                    // current scale, which is 1 unless a pinch came first. Example: a 1000x2000
                    // image in a 500 px wide view is taller than wide, so scale = 500/1000 + 0.05
                    // = 0.55 and the range is 0.55 to 3.05.
                    if (!firstOpen)
                    {
                        containerWidth = Width;
                        containerHeight = Height;

                        if (mapHeight > mapWidth)
                        {
                            float equivalent1 = (containerWidth * 100 / mapWidth) / 100;
                            _scaleFactor = equivalent1 + (float)0.05;
                            _minimunScaleFactor = _scaleFactor;
                            _maximunScaleFactor = _minimunScaleFactor + (float)2.5;
                        }
                        else if (mapHeight <= mapWidth)
                        {
                            float equivalent1 = (containerHeight * 100 / mapHeight) / 100;
                            _scaleFactor = equivalent1 + (float)0.05;
                            _minimunScaleFactor = _scaleFactor;
                            _maximunScaleFactor = _minimunScaleFactor + (float)2.5;
                        }

                        firstOpen = true;
                    }


                    // Recomputed because the first-open block may have changed _scaleFactor since
                    // the same two lines at the top of OnDraw.
                    mapHeight = mapImage.IntrinsicHeight * _scaleFactor;
                    mapWidth = mapImage.IntrinsicWidth * _scaleFactor;
                    // Saves in image pixels the hidden part above and left of the view and the
                    // extent the view covers; Down uses them to convert touches. Example: image
                    // height 800, scale 2, _posY -300 and view height 400 give a top offset of 150
                    // and a covered height of 200.
                    mapHeightOffset = mapImage.IntrinsicHeight * ((-_posY * 100 / mapHeight) / 100);
                    containerHeightOffset = mapImage.IntrinsicHeight * ((containerHeight * 100 / mapHeight) / 100);
                    mapWidthOffset = mapImage.IntrinsicWidth * ((-_posX * 100 / mapWidth) / 100);
                    containerWidthOffset = mapImage.IntrinsicWidth * ((containerWidth * 100 / mapWidth) / 100);


                    // Translate then scale, so image pixel (u, v) lands at (_posX + u*scale, _posY
                    // + v*scale) and everything below can be drawn in unscaled image coordinates.
                    canvas.Save();
                    canvas.Translate(_posX, _posY);
                    canvas.Scale(_scaleFactor, _scaleFactor);

                    mapImage.Draw(canvas);

                    // Fills each stand rectangle from its fractional position and size times the
                    // image size, then writes its 1-based number near the centre. The -3 and +4.5
                    // shifts are in image pixels, so they scale with zoom like the 30-unit text.
                    for (int i = 0; i < MapInfo.areaInfo[MainScreen.Map.selectedArea].standInfo.Count; i++)
                    {
                        var s = MapInfo.areaInfo[MainScreen.Map.selectedArea].standInfo[i];
                        Paint p = new Paint();
                        p.Color = new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.liteDark));
                        canvas.DrawRect(mapImage.IntrinsicWidth * s.x, mapImage.IntrinsicHeight * s.y, mapImage.IntrinsicWidth * s.x + mapImage.IntrinsicWidth * s.squareWidth, mapImage.IntrinsicHeight * s.y + mapImage.IntrinsicHeight * s.squareHeight, p);

                        float yStand1 = mapImage.IntrinsicHeight * s.y;
                        float xStand1 = mapImage.IntrinsicWidth * s.x;

                        float yStand2 = mapImage.IntrinsicHeight * s.y + mapImage.IntrinsicHeight * s.squareHeight;
                        float xStand2 = mapImage.IntrinsicWidth * s.x + mapImage.IntrinsicWidth * s.squareWidth;

                        canvas.DrawText((i + 1).ToString(), xStand1 + ((xStand2 - xStand1) / 2) - 3, yStand1 + ((yStand2 - yStand1) / 2) + 4.5f, new Paint { Color = Color.White, TextSize = 30 });


                    }

                    // Draws the meeting-point icon stretched to each point's fractional rectangle;
                    // SetBounds truncates the corners to whole image pixels.
                    for (int i = 0; i < MapInfo.areaInfo[MainScreen.Map.selectedArea].meetingPoints.Count; i++)
                    {
                        var mp = MapInfo.areaInfo[MainScreen.Map.selectedArea].meetingPoints[i];
                        Paint p = new Paint();
                        p.Color = Color.Red;

                        Drawable image = ContextCompat.GetDrawable(context, Resource.Drawable.meetingPoint);
                        image.SetBounds((int)(mapImage.IntrinsicWidth * mp.x), (int)(mapImage.IntrinsicHeight * mp.y), (int)(mapImage.IntrinsicWidth * mp.x + mapImage.IntrinsicWidth * mp.squareWidth), (int)(mapImage.IntrinsicHeight * mp.y + mapImage.IntrinsicHeight * mp.squareHeight));
                        image.Draw(canvas);
                    }


                    // Requests another draw at the end of every draw, so the view keeps redrawing
                    // while it is shown.
                    Invalidate();
                }
                #endregion
            }
            #endregion

            #region Map stand info Dialog
            /// <summary>
            /// Shows one stand's details and those of its expositors who appear in the loaded users
            /// list.
            /// </summary>
            public class Dialog_StandInfo : DialogFragment
            {
                #region Variables
                CompleteMapInfo.Stand stand;
                TextView companyName;
                TextView sector;
                TextView description;
                TextView website;
                ImageView logoView;
                ListView expositorsListView;
                ImageButton backButton;

                ImageButton linkedInButton;
                CompleteMapInfo.Stand selectedStand;
                int position;
                View view;
                #endregion

                #region Constructor
                /// <summary>
                /// Looks the stand up at once, so an out-of-range stand or area index throws here,
                /// before the dialog is shown.
                /// </summary>
                public Dialog_StandInfo(int _selectedStand, int _floor)
                {
                    selectedStand = Application.mapInfo.areaInfo[_floor].standInfo[_selectedStand];
                }
                #endregion

                #region Overriden methods

                public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
                {
                    // Replaces the supplied inflater with one from
                    // MainScreen.mainScreenCurrentContext and inflates without a parent. The views
                    // must be found before PopulateInfo fills them.
                    inflater = LayoutInflater.From(MainScreen.mainScreenCurrentContext);
                    view = inflater.Inflate(Resource.Layout.fragment_map_standinfo, null, true);
                    InstantiateViews();
                    PopulateInfo();
                    backButton.Click += (sender, e) =>
                    {
                        Dismiss();
                        // Clears the static flag together with the dismissal; OnDismiss clears it
                        // as well.
                        Map.popUpUp = false;
                    };
                    website.Click += (sender, e) =>
                    {
                        // Opens whatever text the website field holds, which PopulateInfo sets
                        // from the stand's website.
                        Android.Net.Uri uri = Android.Net.Uri.Parse(website.Text);
                        Intent intent = new Intent(Intent.ActionView, uri);
                        Activity.StartActivity(intent);
                    };
                    return view;
                }

                /// <summary>
                /// Clears the flag however the dialog closes.
                /// </summary>
                public override void OnDismiss(IDialogInterface dialog)
                {
                    base.OnDismiss(dialog);
                    Map.popUpUp = false;
                }

                public override void OnResume()
                {
                    // Resizes the window on every resume: the width comes from the
                    // screen-percentage helper given 95, the height fills the screen and the
                    // background is transparent.
                    Dialog.Window.SetLayout(Tools.PlayingWithScreenSize.GetPxWidthPerPercentage(this.Context, 95), ViewGroup.LayoutParams.MatchParent);

                    Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                    SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);

                    base.OnResume();
                }

                #endregion
                #region Methods
                public void InstantiateViews()
                {
                    companyName = view.FindViewById<TextView>(Resource.Id.standCompanyName);
                    sector = view.FindViewById<TextView>(Resource.Id.standSector);
                    description = view.FindViewById<TextView>(Resource.Id.standDescription);
                    logoView = view.FindViewById<ImageView>(Resource.Id.logoView);
                    expositorsListView = view.FindViewById<ListView>(Resource.Id.expositorsListView);
                    website = view.FindViewById<TextView>(Resource.Id.standWebsite);
                    backButton = view.FindViewById<ImageButton>(Resource.Id.backButton);
                    linkedInButton = view.FindViewById<ImageButton>(Resource.Id.linkedInButton);
                }

                /// <summary>
                /// Fills the texts and the logo, shows the link button only when lNWebsite is
                /// present, and builds the expositor list by matching the stand's expositor emails
                /// against Application.usersList.
                /// </summary>
                void PopulateInfo()
                {
                    companyName.Text = selectedStand.name;
                    sector.Text = selectedStand.sector;
                    description.Text = selectedStand.description;

                    if (selectedStand.image != "")
                    {
                        logoView.SetImageBitmap(Tools.ImageTools.Base64ToBitmap(selectedStand.image));
                    }

                    // Null and empty both count as no link, so the button is hidden.
                    if (selectedStand.lNWebsite == "" || selectedStand.lNWebsite == null)
                    {
                        linkedInButton.Visibility = ViewStates.Gone;
                    }
                    else if (selectedStand.lNWebsite != "" && selectedStand.lNWebsite != null)
                    {
                        linkedInButton.Visibility = ViewStates.Visible;
                    }

                    linkedInButton.Click += (sender, e) =>
                    {
                        Console.WriteLine(selectedStand.lNWebsite);
                        Android.Net.Uri uri = Android.Net.Uri.Parse(selectedStand.lNWebsite);
                        Intent intent = new Intent(Intent.ActionView, uri);
                        this.Activity.StartActivity(intent);
                    };

                    website.Text = selectedStand.website;

                    List<UserProfile> expositors = new List<UserProfile>();

                    // Keeps users whose email matches an expositor entry and whose
                    // connectedAnyTime is non-zero. Every entry is compared with every user, so a
                    // user matched by two entries is added twice. Example: entries [a, b] with
                    // user a connected and user b never connected give only a.
                    for (int i = 0; i < selectedStand.expositor.Count; i++)
                    {
                        for (int j = 0; j < Application.usersList.Count; j++)
                        {
                            if (selectedStand.expositor[i] == Application.usersList[j].email && Application.usersList[j].connectedAnyTime != 0)
                                expositors.Add(Application.usersList[j]);
                        }
                    }

                    // OrderBy is a stable sort, so users with equal names keep their match order.
                    expositors = expositors.OrderBy(item => item.name).ToList();


                    Adapters.ProfileListAdapter expAdapter = new Adapters.ProfileListAdapter(this.Activity, expositors, "Profession", null);
                    expositorsListView.Adapter = expAdapter;

                }
                #endregion
            }
            #endregion

            #region Stands dialog

            /// <summary>
            /// Lists the stands of the currently selected area and hands the Map's button list to
            /// the adapter.
            /// </summary>
            public class StandsListDialog : DialogFragment
            {
                Activity context = null;
                ImageView standsMapImage;
                EventInfo eventInfo;
                Adapters.StandsAdapter StandsIDadapter;
                ListView standsIDsListView;
                ImageButton backButton;
                List<Button> myButtons;
                public StandsListDialog(Activity _context, List<Button> _myButtons)
                {
                    context = _context;
                    myButtons = _myButtons;
                }
                public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
                {
                    // Removes the title bar and sizes the window to its content; OnResume then
                    // sets the final size.
                    this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                    this.Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                    // Inflates with the activity given to the constructor instead of the supplied
                    // inflater.
                    inflater = LayoutInflater.From(context);

                    View view = inflater.Inflate(Resource.Layout.fragment_standslist, null, true);
                    standsIDsListView = view.FindViewById<ListView>(Resource.Id.StandsIdsListView);
                    backButton = view.FindViewById<ImageButton>(Resource.Id.backButton);
                    backButton.Click += (sender, e) =>
                    {
                        Dismiss();
                    };
                    ListStands();
                    return view;
                }
                public override void OnResume()
                {
                    // The height fills the screen and the width is 85%.
                    Dialog.Window.SetLayout(Tools.PlayingWithScreenSize.GetPxWidthPerPercentage(context, 85), ViewGroup.LayoutParams.MatchParent);
                    Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                    SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);

                    base.OnResume();
                }

                public void ListStands()
                {
                    // Copies the stands of the area selected when the dialog opens; a later area
                    // change does not refresh this list.
                    List<CompleteMapInfo.Stand> stands = new List<CompleteMapInfo.Stand>();
                    for (int i = 0; i < Application.mapInfo.areaInfo[selectedArea].standInfo.Count; i++)
                    {
                        stands.Add(Application.mapInfo.areaInfo[selectedArea].standInfo[i]);
                    }
                    StandsIDadapter = new Adapters.StandsAdapter(context, stands, myButtons);

                    standsIDsListView.Adapter = StandsIDadapter;
                }
            }
            #endregion
        }
        #endregion
        #region Event Fragment
        /// <summary>
        /// Shows the event's name, description, website, location and logo, with buttons that open
        /// the website and the location.
        /// </summary>
        public class Event : Android.App.Fragment
        {
            #region Variables
            View eventView;
            TextView title;
            TextView description;
            TextView website;
            TextView location;
            ImageView logoView;
            LinearLayout websiteButton;
            LinearLayout locationButton;
            /// <summary>
            /// Returns the current Application.eventInfo, so Populate and the click handlers each
            /// read the data at the time they run.
            /// </summary>
            EventInfo EventInfo
            {
                get { return Application.eventInfo; }
            }
            #endregion

            #region Overriden methods
            /// <summary>
            /// Starts the same deferred way as the map fragment, keyed on the event-info flag and
            /// event.
            /// </summary>
            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
            {
                eventView = inflater.Inflate(Resource.Layout.fragment_event, container, false);
                if(Application.LoadingStates.EventInfoLoaded)
                {
                    Init();
                }
                else
                {
                    Activity.RunOnUiThread(() =>
                    {
                        ((MainScreen)Activity).ProgressDialog.SetMessage("Loading info...");
                        ((MainScreen)Activity).ProgressDialog.Show();
                    });
                    Application.LoadingStates.OnEventInfoLoaded += Init;
                }
                return eventView;
            }

            public override void OnDestroy()
            {
                base.OnDestroy();
                // Unsubscribes so a destroyed fragment is not called when the event info loads.
                Application.LoadingStates.OnEventInfoLoaded -= Init;
            }
            #endregion

            #region Methods
            /// <summary>
            /// Finds the views, fills them and hides the progress dialog; the bool only lets Init
            /// match the loaded event and is not read.
            /// </summary>
            void Init(bool result = true)
            {
                Application.CurrentFragment = this;
                title = eventView.FindViewById<TextView>(Resource.Id.eventTitle);
                description = eventView.FindViewById<TextView>(Resource.Id.eventDescription);
                website = eventView.FindViewById<TextView>(Resource.Id.eventWebsite);
                location = eventView.FindViewById<TextView>(Resource.Id.eventLocation);
                logoView = eventView.FindViewById<ImageView>(Resource.Id.logoView);
                websiteButton = eventView.FindViewById<LinearLayout>(Resource.Id.websiteButton);
                locationButton = eventView.FindViewById<LinearLayout>(Resource.Id.locationButton);
                Populate();
                Activity.RunOnUiThread(() => ((MainScreen)Activity).ProgressDialog.Hide());
            }

            void Populate()
            {
                title.Text = EventInfo.eventName;
                description.Text = EventInfo.description;
                website.Text = EventInfo.website;
                website.Selected = true;
                location.Text = EventInfo.location;
                location.Selected = true;

                // Decodes the logo only when the image string is neither empty nor null.
                if (EventInfo.eventImage != "" && !(EventInfo.eventImage == null))
                {
                    logoView.SetImageBitmap(Tools.ImageTools.Base64ToBitmap(EventInfo.eventImage));
                }

                websiteButton.Click += (sender, e) =>
                {
                    // Parses the link at click time, so a change to Application.eventInfo after
                    // Populate is used.
                    Android.Net.Uri uri = Android.Net.Uri.Parse(EventInfo.website);
                    Intent intent = new Intent(Intent.ActionView, uri);
                    this.Activity.StartActivity(intent);
                };

                locationButton.Click += (sender, e) =>
                {
                    // The location text is opened as a URI in whatever app handles that URI.
                    Android.Net.Uri uri = Android.Net.Uri.Parse(EventInfo.location);
                    Intent intent = new Intent(Intent.ActionView, uri);
                    this.Activity.StartActivity(intent);
                };
            }
            #endregion
        }
        #endregion

        #region Contacts Fragment
        public partial class Contacts : Android.App.Fragment
        {
            ListView contactsListView;
            View contactsView;
            UserProfile renewedUserProfile;
            Activity parentActivity;
            /// <summary>
            /// Static reference to the Contacts fragment whose Init ran last.
            /// </summary>
            public static Android.App.Fragment currentFragment;
            /// <summary>
            /// The cast requires the current activity to be a MainScreen and throws
            /// InvalidCastException otherwise.
            /// </summary>
            ProgressDialog ProgressDialog
            {
                get { return ((MainScreen)Application.CurrentActivity).ProgressDialog; }
            }
            Snackbar DeveloperSnackbar
            {
                get { return Application.DeveloperSnackBar; }
            }
            Snackbar UserSnackbar
            {
                get { return Application.UserSnackBar; }
            }

            public Contacts(Activity _parentActivity)
            {
                parentActivity = _parentActivity;
            }
            /// <summary>
            /// Starts the same deferred way as the other fragments, keyed on the contacts flag and
            /// event.
            /// </summary>
            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
            {
                contactsView = inflater.Inflate(Resource.Layout.fragment_connections, container, false);
                if(Application.LoadingStates.ContactsLoaded)
                {
                    Init();
                }
                else
                {
                    Activity.RunOnUiThread(() =>
                    {
                        ((MainScreen)Activity).ProgressDialog.SetMessage("Loading info...");
                        ((MainScreen)Activity).ProgressDialog.Show();
                    });
                    Application.LoadingStates.OnContactsLoaded += Init;
                }
                return contactsView;
            }

            public override void OnDestroy()
            {
                base.OnDestroy();
                Application.LoadingStates.OnContactsLoaded -= Init;
            }

            #region Methods
            /// <summary>
            /// Finds the list, records this fragment both in the application and in the static
            /// field, starts LoadData and hides the progress dialog.
            /// </summary>
            void Init(bool result = true)
            {
                contactsListView = contactsView.FindViewById<ListView>(Resource.Id.connectionsListView);
                Application.CurrentFragment = this;
                currentFragment = this;
                // The async lambda runs until its first await and then returns, so the hide below
                // can run before LoadData's awaited work completes.
                Activity.RunOnUiThread(async () => await LoadData());
                Activity.RunOnUiThread(() => ((MainScreen)Activity).ProgressDialog.Hide());
            }
            #endregion
        }
        #endregion
    }
}
