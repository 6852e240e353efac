/*
 * Collects the sign-up fields and checks two things before anything is sent. The email, password,
 * name and last name must be non-empty, and the profession year, when given, must parse as an
 * integer. Two server calls then run on a pool thread behind a spinner the user cannot dismiss.
 * The reply text from the last call made chooses the toast, and only the text "ok" closes the
 * activity.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using DataClasses;
using static Tools.CommunitactionTools.ServerConnection;

namespace TaltaTra.Scripts.Activities
{
    /// <summary>
    /// Sign-up form for the fields of RegisterData. The email is checked with the server first,
    /// then the whole form is sent; once the account exists the screen closes back to the login.
    /// </summary>
    [Activity(Label = "Register", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Register : Activity
    {
        /// <summary>
        /// Found once in OnCreate; SendRegister reads their Text at the moment the button is
        /// clicked.
        /// </summary>
        EditText email, password, name, lastname, professionName, professionPlace, professionSince, linkedInURL;
        ProgressDialog ProgressDialog { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_register);

            // The dialog cannot be cancelled, so the form stays blocked until the server reply
            // hides it on the UI thread.
            ProgressDialog = new ProgressDialog(this);
            ProgressDialog.Indeterminate = true;
            ProgressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            ProgressDialog.SetCancelable(false);

            email = FindViewById<EditText>(Resource.Id.registerEmail);
            password = FindViewById<EditText>(Resource.Id.registerPassword);
            name = FindViewById<EditText>(Resource.Id.registerName);
            lastname = FindViewById<EditText>(Resource.Id.registerLastname);
            professionName = FindViewById<EditText>(Resource.Id.registerProfessionName);
            professionPlace = FindViewById<EditText>(Resource.Id.registerProfessionPlace);
            professionSince = FindViewById<EditText>(Resource.Id.registerProfessionSince);
            linkedInURL = FindViewById<EditText>(Resource.Id.registerLinkedInURL);
            FindViewById<Button>(Resource.Id.registerSendButton).Click += (sender, e) => SendRegister();
        }

        void SendRegister()
        {
            // Stays 0 when the year field is blank, so RegisterData carries 0 as "no year"; a
            // failed parse also leaves 0, but that path returns before the data is built.
            int since = 0;
            // Only these four are required, and only an exactly empty string fails, so a value of
            // " " passes.
            if (email.Text == "" || password.Text == "" || name.Text == "" || lastname.Text == "")
            {
                Toast.MakeText(this, "You need to put an email, a password, a name and a last name", ToastLength.Long).Show();
                return;
            }
            // For example "2015" sets since to 2015 and the form goes on, while "20a5" shows the
            // toast and nothing is sent.
            if (professionSince.Text != "" && !int.TryParse(professionSince.Text, out since))
            {
                Toast.MakeText(this, "The profession year must be a number", ToastLength.Long).Show();
                return;
            }
            RegisterData registerData = new RegisterData
            {
                Email = email.Text,
                Password = password.Text,
                Name = name.Text,
                Lastname = lastname.Text,
                ProfessionName = professionName.Text,
                ProfessionPlace = professionPlace.Text,
                ProfessionSince = since,
                linkedInURL = linkedInURL.Text
            };
            ProgressDialog.SetMessage("Connecting to server...");
            ProgressDialog.Show();
            // Both awaits run off the UI thread; every view and toast call afterwards is
            // marshalled back with RunOnUiThread.
            Task.Run(async () =>
            {
                // "ok" from the check means the email is free; only then is the form sent.
                string response = await UserFunctions.Register_CheckUser(registerData.Email);
                // Any other check reply skips sending the form, and that reply itself picks the
                // message below.
                if (response == "ok")
                    response = await UserFunctions.Register_SendAllInfo(registerData);
                RunOnUiThread(() =>
                {
                    ProgressDialog.Hide();
                    // The cases match the server's exact texts, including the spelling "email
                    // allready in db"; an empty reply is reported as a connection failure, and any
                    // other text from either call falls to the invalid-email message.
                    switch (response)
                    {
                        case "ok":
                            Toast.MakeText(this, "Account created, you can sign in now", ToastLength.Long).Show();
                            Finish();
                            break;
                        case "email allready in db":
                            Toast.MakeText(this, "This email is already registered", ToastLength.Long).Show();
                            break;
                        case "":
                            Toast.MakeText(this, "Could not connect to the server. Please, try again in a while", ToastLength.Long).Show();
                            break;
                        default:
                            Toast.MakeText(this, "The email is not valid", ToastLength.Long).Show();
                            break;
                    }
                });
            });
        }
    }
}
