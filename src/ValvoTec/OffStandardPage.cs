/*
 * Lets the user confirm an action for an off-standard entry, either the recommended default action
 * or one picked from a supplied list of action ids. The default row and the action sheet both go
 * through SetAction, which keeps m_selectedAction and the radio, underline and label visuals in
 * step. Confirm or Cancel pops the page and then raises Completed with the accepted flag and the
 * chosen action id, or -1 when cancelled. All sizes are computed once from Uis.Scale when the page
 * is built.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using EldeLio.Utils;
using BelneZa;

namespace ValvoTec
{
    public class OffStandardPage : ContentPage
    {
        /// <summary>
        /// Result payload for Completed: on cancel SelectedAction is -1, otherwise it is the
        /// default or the user-picked id.
        /// </summary>
        public class SelListResultEventArgs : EventArgs
        {
            public bool Accepted;
            public int SelectedAction;

            public SelListResultEventArgs(bool accepted, int actionId)
            {
                Accepted = accepted;
                SelectedAction = actionId;
            }
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event works even with no subscribers.
        /// </summary>
        public event EventHandler<SelListResultEventArgs> Completed = (a, b) => { };

        Image m_defaultChoiceRadioImage;
        Label m_defaultChoiceLabel;

        Image m_userChoiceRadioImage;
        Frame m_userChoiceLabelFrame;
        Label m_userChoiceLabel;
        BoxView m_userChoiceUnderline;
        Frame m_userChoiceDropFrame;

        Button m_acceptButton;
        Button m_cancelButton;

        readonly Color m_acceptColor = Color.FromHex("4C67CA");
        readonly Color m_alertColor = Color.FromHex("C12D3E");

        readonly TapGestureRecognizer m_defaultChoiceTapRecognizer = new TapGestureRecognizer();
        readonly TapGestureRecognizer m_userChoiceTapRecognizer = new TapGestureRecognizer();

        /// <summary>
        /// The default is fixed at construction, and m_selectedAction holds either this default or
        /// the id the user picked.
        /// </summary>
        readonly int m_defaultAction;
        int m_selectedAction;

        public OffStandardPage(string entryName, int tray, int[] availableChoices, int defaultAction)
        {
            // BuildUI creates the controls that the lines below populate and attach recognizers
            // to, so it must run first.
            BuildUI();
            m_defaultAction = defaultAction;
            string recommendationText = Obnolia2Actions.GetActionRecommendationText(entryName, tray, m_defaultAction);
            m_defaultChoiceLabel.Text = recommendationText;
            m_defaultChoiceTapRecognizer.Tapped += (sender, args) =>
            {
                // A negative id tells SetAction to fall back to the default action.
                SetAction(-1);
            };
            m_defaultChoiceRadioImage.GestureRecognizers.Add(m_defaultChoiceTapRecognizer);
            m_defaultChoiceLabel.GestureRecognizers.Add(m_defaultChoiceTapRecognizer);

            m_userChoiceTapRecognizer.Tapped += (sender, args) =>
            {
                // availableChoices is captured by the lambda, so each tap reopens the sheet with
                // the same list.
                AskAction(availableChoices);
            };
            // The radio image, the label frame and the arrow frame share one recognizer, so a tap
            // on any of them opens the sheet.
            m_userChoiceRadioImage.GestureRecognizers.Add(m_userChoiceTapRecognizer);
            m_userChoiceLabelFrame.GestureRecognizers.Add(m_userChoiceTapRecognizer);
            m_userChoiceDropFrame.GestureRecognizers.Add(m_userChoiceTapRecognizer);

            m_acceptButton.Clicked += (sender, args) =>
            {
                OnCompleted(true);
            };
            m_cancelButton.Clicked += (sender, args) =>
            {
                OnCompleted(false);
            };

            // Starts with the default selected, so pressing Confirm without touching anything
            // reports the default action.
            SetAction(-1);
        }

        async void OnCompleted(bool accepted)
        {
            // The page is popped before Completed is raised, so handlers run only after PopAsync
            // has completed.
            await Navigation.PopAsync();
            // A cancel reports -1 whatever was selected.
            int actionId = accepted ? m_selectedAction : -1;
            Completed?.Invoke(this, new SelListResultEventArgs(accepted, actionId));
        }

        async void AskAction(int[] availableActions)
        {
            List<string> choices = new List<string>(availableActions.Length);
            foreach (int actionId in availableActions)
            {
                choices.Add(Obnolia2Actions.GetActionLabel(actionId));
            }

            // DisplayActionSheet gives the tapped button text, the cancel text, or null if
            // dismissed.
            var action = await DisplayActionSheet(Xlt.M("MSG_PLEASE_SELECT", "Please select"), Xlt.M("WORD_CANCEL", "Cancel"), null, choices.ToArray());
            // Maps the returned text back to an id by comparing it case-insensitively with each
            // action's label; the first match wins, and cancel or no match leaves the selection as
            // it was.
            foreach (int actionId in availableActions)
            {
                if (action != null && action.Equals(Obnolia2Actions.GetActionLabel(actionId), StringComparison.OrdinalIgnoreCase))
                {
                    SetAction(actionId);
                    break;
                }
            }
        }

        /// <summary>
        /// A negative id restores the default, and any other id marks a user choice; the two
        /// branches set opposite radio images, and only a user choice gets the thicker
        /// accent-coloured underline and black label.
        /// </summary>
        void SetAction(int actionId)
        {
            if (actionId < 0)
            {
                m_selectedAction = m_defaultAction;
                m_defaultChoiceRadioImage.Source = "t2_radio_on_64.png";
                m_userChoiceRadioImage.Source = "t2_radio_na_64.png";
                m_userChoiceUnderline.HeightRequest = 1;
                m_userChoiceUnderline.BackgroundColor = Color.Gray;
                m_userChoiceLabel.Text = Xlt.M("OFS_CHOOSE_RSN", "Choose reason");
                m_userChoiceLabel.TextColor = Color.Gray;
            }
            else
            {
                m_selectedAction = actionId;
                m_defaultChoiceRadioImage.Source = "t2_radio_na_64.png";
                m_userChoiceRadioImage.Source = "t2_radio_on_64.png";
                m_userChoiceUnderline.HeightRequest = 2;
                m_userChoiceUnderline.BackgroundColor = m_acceptColor;
                m_userChoiceLabel.Text = Obnolia2Actions.GetActionLabel(actionId);
                m_userChoiceLabel.TextColor = Color.Black;
            }
        }

        void BuildUI()
        {
            // Read once; sizes on this page are fixed when it is built and are not recomputed
            // later.
            double scale = Uis.Scale;
            NavigationPage.SetHasNavigationBar(this, true);
            Label headingLbl = new Label
            {
                Text = Xlt.M("OFS_HEADING", "OFF-STANDARD"),
                FontSize = Uis.BigFontSize,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 4),
            };

            Grid rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 8 * scale
            };
            // A fixed radio column of 48 scaled units, with the label column taking the rest of
            // the width.
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(48 * scale, GridUnitType.Absolute) });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            m_defaultChoiceRadioImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 32 * scale,
                HeightRequest = 32 * scale
            };
            rootGrid.Children.Add(m_defaultChoiceRadioImage, 0, 0);

            m_defaultChoiceLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = Uis.NormalFontSize,
                TextColor = m_alertColor
            };
            // The recommendation text is shown in the alert colour to set it apart from the user
            // choice.
            rootGrid.Children.Add(m_defaultChoiceLabel, 1, 0);

            m_userChoiceRadioImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 32 * scale,
                HeightRequest = 32 * scale
            };
            rootGrid.Children.Add(m_userChoiceRadioImage, 0, 1);

            StackLayout userStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            StackLayout userInnerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // Putting the label inside a transparent Frame gives the tap recognizer a padded area
            // larger than the text.
            m_userChoiceLabelFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent
            };
            m_userChoiceLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Uis.NormalFontSize
            };
            m_userChoiceLabelFrame.Content = m_userChoiceLabel;

            m_userChoiceDropFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                WidthRequest = 20 * scale
            };
            // A down-pointing triangle serves as the drop-down arrow.
            Label dropArrow = new Label
            {
                Text = '\u25bc'.ToString(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Uis.NormalFontSize,
                TextColor = Color.Gray
            };
            m_userChoiceDropFrame.Content = dropArrow;

            userInnerStack.Children.Add(m_userChoiceLabelFrame);
            userInnerStack.Children.Add(m_userChoiceDropFrame);
            userStack.Children.Add(userInnerStack);
            // The underline is assigned inline, and SetAction later changes its height and colour.
            userStack.Children.Add(m_userChoiceUnderline = new BoxView { HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand });
            rootGrid.Children.Add(userStack, 1, 1);

            // buttons
            Grid buttonGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 4, 0, 0)
            };

            // Two equal star columns split the width evenly between Cancel and Confirm.
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            buttonGrid.Children.Add(m_cancelButton = new Button
            {
                Text = Xlt.M("WORD_CANCEL", "Cancel"),
                FontSize = Uis.NormalFontSize,
                BackgroundColor = Color.White,
                TextColor = Color.Gray,
                BorderColor = Color.Gray,
                BorderWidth = 2
            }, 0, 0);
            buttonGrid.Children.Add(m_acceptButton = new Button
            {
                Text = Xlt.M("WORD_CONFIRM", "Confirm"),
                FontSize = Uis.NormalFontSize,
                BackgroundColor = m_acceptColor,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Start
            }, 1, 0);

            // whole thing
            int topPadding = 4;
            // Adds 20 to the top padding on iOS, giving 24 in total.
            if (Device.RuntimePlatform == Device.iOS)
                topPadding += 20;

            // The body width request of 500 is not multiplied by the scale factor.
            var bodyStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 500,
                Padding = new Thickness(8, topPadding, 8, 0)
            };
            bodyStack.Children.Add(headingLbl);
            bodyStack.Children.Add(rootGrid);
            bodyStack.Children.Add(buttonGrid);

            Content = bodyStack;
        }
    }
}
