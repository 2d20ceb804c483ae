/*
 * Base view model that runs a subclass's one-time data setup on a background thread and shows a
 * loading indicator while it runs. Changes to IsInitialize and IsActivityIndicatorRuning raise
 * PropertyChanged for bindings, and every change of IsInitialize also raises CancelInitialize.
 * Flag changes are posted to the main thread.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelmeTo.ViewModels
{
    public abstract class BaseViewModel:INotifyPropertyChanged
    {
        bool _isInitialize;
        bool _isInitializing;
        bool _isActivityIndicatorRuning;

        /// <summary>
        /// Subclasses put their loading work here; it runs on a thread-pool thread from Initialize,
        /// so any UI work inside needs the main thread.
        /// </summary>
        public abstract void InitilizeFunc(object obj = null);
        public bool IsInitialize
        {
            get { return _isInitialize; }
            set
            {
                // Setting the current value again raises neither event.
                if (value != _isInitialize)
                {
                    _isInitialize = value;
                    OnPropertyChanged("IsInitialize");
                    // This fires on every change, including a reset to false, which also lets the
                    // next Initialize call run setup again.
                    OnCancelInitialize();
                }
            }
        }

        public bool IsActivityIndicatorRuning
        {
            get { return _isActivityIndicatorRuning; }
            // Only StartLoading and StopLoading change this flag.
            private set
            {
                if (value != _isActivityIndicatorRuning)
                {
                    _isActivityIndicatorRuning = value;
                    OnPropertyChanged("IsActivityIndicatorRuning");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler CancelInitialize;

        protected virtual void OnCancelInitialize()
        {
            // The sender is the boxed new IsInitialize value, not this view model, so handlers
            // read the flag from sender.
            CancelInitialize?.Invoke(IsInitialize, new PropertyChangedEventArgs("CancelInitialize"));
        }

        public void Initialize(object obj = null)
        {
            // IsInitialize turns true only after InitilizeFunc returns, so _isInitializing keeps a
            // call made while setup still runs from starting it again.
            if(!IsInitialize && !_isInitializing)
            {
                _isInitializing = true;
                // Initialize returns at once without waiting for setup to finish.
                Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() => StartLoading());
                    try
                    {
                        InitilizeFunc(obj);
                    }
                    catch (Exception)
                    {
                        // IsInitialize stays false, so the next call tries again; the indicator
                        // stops and the failure is shown.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _isInitializing = false;
                            StopLoading();
                        });
                        SettingProject.CreateToast("Ошибка", "Не удалось загрузить данные", Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error);
                        return;
                    }
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        // Both flags change together on the main thread, so bound UI sees the
                        // change there.
                        IsInitialize = true;
                        _isInitializing = false;
                        StopLoading();
                    }
                    );
                });
                    
            }
        }

        public void GoToPage(Page page)
        {
            // Both calls queue their change on the main thread in call order, so the indicator
            // ends off.
            StartLoading();
            Main.ApplicationSetting.GoToPage(page);
            StopLoading();
        }

        public void StartLoading()
        {
            // Posting to the main thread lets this be called from any thread.
            Device.BeginInvokeOnMainThread(() => IsActivityIndicatorRuning = true);
        }

        public void StopLoading()
        {
            Device.BeginInvokeOnMainThread(() => IsActivityIndicatorRuning = false);
        }
    }
}
