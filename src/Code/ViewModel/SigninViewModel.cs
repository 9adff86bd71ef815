using SellerApp.Code.Classes;
using SellerApp.Code.Proxy;

using System;
using System.Windows.Input;

using Xamarin.Forms;

namespace SellerApp.Code.ViewModel
{
    /// <summary>
    /// ViewModel for the Signin View
    /// </summary>
    public class SigninViewModel : ViewModelCore
    {
        /// <summary>
        /// Email
        /// </summary>
        private string email;
        /// <summary>
        /// Gets or sets the email
        /// </summary>
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                OnPropertyChanged("Email");
                OnPropertyChanged("CanSignin");
            }
        }

        /// <summary>
        /// Password
        /// </summary>
        private string password;
        /// <summary>
        /// Gets or sets the password
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                OnPropertyChanged("Password");
                OnPropertyChanged("CanSignin");
            }
        }
        /// <summary>
        /// Sigin state
        /// </summary>
        private bool isSigningIn;
        /// <summary>
        /// Gets or sets the signin state
        /// </summary>
        public bool IsSigningIn
        {
            get { return isSigningIn; }
            set
            {
                isSigningIn = value;
                OnPropertyChanged("CanSignin");
            }
        }

        /// <summary>
        /// Gets whether signin is available with the current data
        /// </summary>
        public bool CanSignin
        {
            get
            {
                // Blank or whitespace-only credentials disable sign-in, as does a request that is
                // still in progress.
                return !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrWhiteSpace(password) && !IsSigningIn;
            }
        }

        /// <summary>
        /// Gets the command to be executed when the user clicks the signin button
        /// </summary>
        public ICommand SigninCommand
        {
            // A new Command is created on each read, and it does not use CanSignin as its
            // CanExecute check.
            get { return new Command(executeSigninCommand); }
        }

        /// <summary>
        /// Gets the command executed when the forgot password button is pressed
        /// </summary>
        public ICommand ForgotPasswordCommand
        {
            get { return new Command(executeForgotPasswordCommand); }
        }

        /// <summary>
        /// Event handler for the continue signing in requested
        /// </summary>
        public event EventHandler ContinueSigningIn;

        /// <summary>
        /// Event handler for the signin error
        /// </summary>
        public event EventHandler<SellerAppEventArgs> SigninError;

        /// <summary>
        /// Event handler for the password recovery process
        /// </summary>
        public event EventHandler PasswordRecoveryRequested;

        #region Command executions

        /// <summary>
        /// Refreshes the bindings
        /// </summary>
        internal void RefreshBindings()
        {
            OnPropertyChanged("CanSignin");
        }

        /// <summary>
        /// Execute the command to be executed when the user clicks the signin button
        /// </summary>
        private void executeSigninCommand()
        {
            // This disables the button while the call runs. The call below blocks the same thread,
            // so the UI may only update once it has finished.
            IsSigningIn = true;

            var sellerProxy = new SellerProxy();

            try
            {
                // Any exception, including a network failure, raises SigninError with its message.
                var response = sellerProxy.SigninSeller(Email, Password, SellerAppContext.Current.DeviceToken).Result;

                if (response.Code == SigninResultCodes.Error)
                {
                    SigninError?.Invoke(this, new SellerAppEventArgs(response.Message));
                }
                else
                {
                    var user = response.User;
                    // The entered password is stored on the user before saving, so the saved data
                    // includes it.
                    user.Password = Password;

                    user.SaveUserData();

                    SellerAppContext.Current.SetUser(response.User);

                    ContinueSigningIn?.Invoke(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                SigninError?.Invoke(this, new SellerAppEventArgs(ex.Message));
            }
            finally
            {
                // Runs on every path so that sign-in is enabled again after both success and
                // failure.
                IsSigningIn = false;
            }
        }

        /// <summary>
        /// Execute the command to be executed when the forgot password button is pressed
        /// </summary>
        private void executeForgotPasswordCommand()
        {
            PasswordRecoveryRequested?.Invoke(this, new EventArgs());
        }
        #endregion Command executions
    }
}
