/*
 * Holds the license screen state and talks to the LicenseSpring manager singleton. The constructor
 * initializes that singleton and, if a stored license is active, valid and enabled, starts in the
 * authenticated state; later, AuthCommand activates a typed key through the same singleton.
 * Authenticated and FreeTrialMode are also written by the pipe listener in ReceiveViewModel and
 * read by the half-hour timer in MainWindowViewModel, which shows the end screen whenever
 * FreeTrialMode is true or Authenticated is false.
 */
using System;
using System.IO;
using System.Reactive;

using ReactiveUI;
using LicenseSpring;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;

using ZoomOSCSidecar.Views;

namespace ZoomOSCSidecar.ViewModels
{
	public class LicenseViewModel : ViewModelBase
	{
		public LicenseViewModel()
		{
			LicenseSpringConfiguration config = new LicenseSpringConfiguration(
				"YOUR_API_KEY",
				"YOUR_SHARED_KEY",
				"YOUR_PRODUCT_CODE",
				"ZoomOSC",
				""
			); 
			// The manager is a process-wide singleton; AuthFunction and
			// MainWindowViewModel.Deactivate fetch the same instance, so this Initialize call must
			// run before either of them.
			ILicenseManager myLicenseManager = LicenseManager.GetInstance();
			myLicenseManager.Initialize(config);

			try
			{
				if (myLicenseManager.IsInitialized())
				{
					ILicense license = myLicenseManager.CurrentLicense();
					// All four checks must pass; otherwise the defaults stay: Unauthenticated,
					// trial mode on, upgrade off.
					if (license != null && license.IsActive() && license.IsValid() && license.IsEnabled())
					{
						AuthWaterMark = license.Key();
						AuthStatus = "Authenticated";
						Authenticated = true;
						
						UpgradeToPro = true;
						FreeTrialMode = false;
					}
				}
			}
			catch(LicenseFileException e )
			{
				AuthStatus = e.Message;
			}
			catch (System.Exception e)
			{
				MainWindowViewModel.Shout(e.Message);
				AuthStatus = "Contact Quavevo: " + e.Message;
			}

			// Commands are created after the license check, so they exist even when that check
			// caught an exception.
			FreeTrialCommand = ReactiveCommand.Create(FreeTrialFunction);
			AuthCommand = ReactiveCommand.Create(AuthFunction);
			UpgradeCommand = ReactiveCommand.Create(UpgradeFunction);
			ExitCommand = ReactiveCommand.Create(ExitFunction);
		}

		public string NoAuthWaterMark
		{
			get => "ZoomOSC Pro License";
		}

        public string AuthButton
        {
            get => "Authenticate License";
        }

        public string UpgradeButton
        {
            get => "Upgrade to Pro";
        }

		private string authInput;
        public string AuthInput
        {
            get => authInput;
            set => this.RaiseAndSetIfChanged(ref authInput, value);
        }

		private bool authenticated = false;
		public bool Authenticated
		{
			get => authenticated;
			set => this.RaiseAndSetIfChanged(ref authenticated, value);
		}

		private bool upgradeToPro = false;
		public bool UpgradeToPro
		{
			get => upgradeToPro;
			set => this.RaiseAndSetIfChanged(ref upgradeToPro, value);
		}

		private bool freeTrialMode = true;
		public bool FreeTrialMode
		{
			get => freeTrialMode;
			set => this.RaiseAndSetIfChanged(ref freeTrialMode, value);
		}

		private string authStatus = "Unauthenticated";
        public string AuthStatus
        {
            get => authStatus;
            set => this.RaiseAndSetIfChanged(ref authStatus, value);
        }

		private string authWaterMark = "ABCD-EFGH-1234-5678";
        public string AuthWaterMark
        {
            get => authWaterMark;
            set => this.RaiseAndSetIfChanged(ref authWaterMark, value);
        }

        public ReactiveCommand<Unit, Unit> FreeTrialCommand { get; }
        public void FreeTrialFunction()
        {
			// Only clears the flag; because the timer also ends the session when Authenticated is
			// false, an unauthenticated user still reaches the end screen after thirty minutes.
			FreeTrialMode = false;
        }

        public ReactiveCommand<Unit, Unit> AuthCommand { get; }
        public void AuthFunction()
        {
			ILicenseManager myLicenseManager = LicenseManager.GetInstance();
			try
			{
				// Activation uses the raw input, and on success that input becomes the displayed
				// watermark. An inactive result changes nothing, including the status text.
				if(myLicenseManager.ActivateLicense(authInput).IsActive())
				{
					AuthWaterMark = authInput;
					AuthStatus = "Authenticated";
					Authenticated = true;
				}
			}
			catch (LicenseActivationException)
			{
				AuthStatus = "Something went wrong with the license activation.";
			}
			catch (LicenseNotFoundException)
			{
				AuthStatus = "That license key doesn't exist.";
			}
			catch (UnknownLicenseSpringException e)
			{
				// A null key is reported as missing input; any other unknown failure shows the
				// library's own message.
				if (authInput == null)
				{
					AuthStatus = "No input was provided.";
				}
				else
				{
					AuthStatus = e.Message;
				}
			}
			catch (System.Exception e)
			{
				AuthStatus = "Contact Quavevo: " + e.Message;
				// When the exception text contains both "only file system" and "read"
				// (case-insensitive, current culture), the session is marked authenticated even
				// though activation threw; the watermark is left unchanged.
				if (e.Message.IndexOf("only file system", 0, StringComparison.CurrentCultureIgnoreCase) != -1 && e.Message.IndexOf("read", 0, StringComparison.CurrentCultureIgnoreCase) != -1)
				{
					AuthStatus = "Authenticated";
					Authenticated = true;
				}
			}
        }

        public ReactiveCommand<Unit, Unit> UpgradeCommand { get; }
		private void UpgradeFunction()
		{
			UpgradeToPro = true;
		}

        public ReactiveCommand<Unit, Unit> ExitCommand { get; }
        private void ExitFunction()
        {
			MainWindowViewModel.MainExit();
        }
    }
}
