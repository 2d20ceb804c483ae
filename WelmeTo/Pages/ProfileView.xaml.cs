/*
 * Code-behind for a profile page where the user picks clothes, bra and pants sizes from three
 * pickers. InitializeComponent sets the ProfileViewModel as BindingContext, and the constructor
 * then fills each picker from its size list in order. It preselects the entry whose string equals
 * the size already stored in the view model. The selection handlers write the chosen string back
 * to the view model, and tapping each size image focuses its picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeTo.DesignFiles;
using WelmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeTo.Pages
{
	public partial class ProfileView : ContentPage
	{
	    private readonly ProfileViewModel _viewModel;
	    /// <summary>
	    /// Each list is kept in the same order as its picker's Items, so a picker's SelectedIndex
	    /// can be used directly as an index into the list.
	    /// </summary>
	    private readonly List<string> _closesList; 
	    private readonly List<string> _braList = new List<string>
	    {
	        {"70A"}, {"70B"}, {"75A"}, {"75B"}, {"75C"}, {"75D"}, {"80B"}, {"80C"}, {"80D"}, {"85B"}, {"85C"}, {"85D"}, {"90C"}, {"90D"}
	    };
	    private readonly List<string> _pantsList = new List<string>
	    {
	        {"XS"}, {"S"}, {"M"}, {"L"}, {"XL"}, {"XXL"}
	    };

		public ProfileView ()
        {
            _closesList = new List<string>();
            InitializeComponent ();
		    _viewModel = BindingContext as ProfileViewModel;

		    if (_viewModel != null)
		    {
		        // Clothes sizes are the even numbers from 42 through 58, nine entries in all; 58
		        // is included because 58 < 59.
		        for (var i = 42; i < 59; i += 2)
		        {
		            _closesList.Add(i.ToString());
		            ClosesPicker.Items.Add(_closesList.Last());
		            // Matching is by exact string, so a stored ClosesSize of "46" selects index 2.
		            if (_viewModel.ClosesSize == _closesList.Last())
		            {
		                ClosesPicker.SelectedIndex = _closesList.Count - 1;
		            }
		        }
                for (var i = 0; i < _braList.Count; i++)
                {
                    BraPicker.Items.Add(_braList[i]);
                    if (_viewModel.BraSize == _braList[i])
                    {
                        BraPicker.SelectedIndex = i;
                    }
                }
                for (var i = 0; i < _pantsList.Count; i++)
                {
                    PantsPicker.Items.Add(_pantsList[i]);
                    if (_viewModel.PantsSize == _pantsList[i])
                    {
                        PantsPicker.SelectedIndex = i;
                    }
                }
		    }
		    

            ClothImage.GestureRecognizers.Add(new TapGestureRecognizer
		    {
		        Command = new Command(act =>
                {
                    ClosesPicker.Focus();
                })
		    });
            BraImage.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(act =>
                {
                    BraPicker.Focus();
                })
            });
            PantsImage.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(act =>
                {
                    PantsPicker.Focus();
                })
            });
		}

	    protected override void OnAppearing()
	    {
	        base.OnAppearing();

            // Sets the width to the avatar's current laid-out height so that the circle is drawn
            // square.
            AvatarImageWithCircle.WidthRequest = AvatarImageWithCircle.Height;

            // The view model is re-initialised with null only when a user is set and all three of
            // their sizes are empty.
            if (Main.ApplicationSetting.User != null &&
                String.IsNullOrEmpty(Main.ApplicationSetting.User.BraSize) &&
                String.IsNullOrEmpty(Main.ApplicationSetting.User.PantsSize) &&
                String.IsNullOrEmpty(Main.ApplicationSetting.User.ClosesSize))
	        {
                _viewModel.Initialize(null);
	        }
        }

	    private void ClosesPicker_OnSelectedIndexChanged(object sender, EventArgs e)
	    {
	        var picker = sender as Picker;
	        if (_viewModel != null && picker != null)
	        {
	            // The index maps straight to the list because the constructor added the picker
	            // items in list order.
	            _viewModel.ClosesSize = _closesList[picker.SelectedIndex];
	        }
	    }

	    private void BraPicker_OnSelectedIndexChanged(object sender, EventArgs e)
	    {
            var picker = sender as Picker;
            if (_viewModel != null && picker != null)
            {
                _viewModel.BraSize = _braList[picker.SelectedIndex];
            }
        }

	    private void PantsPicker_OnSelectedIndexChanged(object sender, EventArgs e)
	    {
            var picker = sender as Picker;
            if (_viewModel != null && picker != null)
            {
                _viewModel.PantsSize = _pantsList[picker.SelectedIndex];
            }
        }
	}
}
