/*
 * Builds the page's whole view tree in code: a three-row grid with a header (title and a tappable
 * Back label), a body holding vessel caption/value labels, a scrolling column of sixteen entries
 * and two buttons, and a footer. The entries are kept in the page's fields and bound two-way to
 * members under preAdviseExportData. The buttons bind to isEnabled, and the footer binds to
 * textDate, textTime and connState. Fonts and sizes go through PlatformFont and PlatformIdiom, so
 * each value is chosen per platform and per phone or tablet.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace VelriVan.Views.Operations.PreAdvise
{
    public partial class PreAdviseExport : ContentPage
    {
        private static readonly Color HeaderBlue = Color.FromRgb(13, 71, 161);
        private static readonly Color AlertRed = Color.FromRgb(183, 28, 28);
        private static readonly Color DarkGray = Color.FromRgb(38, 50, 56);
        private static readonly Color EntryTextColor = Color.FromRgb(44, 62, 80);
        private static readonly Color ButtonGray = Color.FromRgb(84, 110, 122);

        private void InitializeComponent()
        {
            BackgroundColor = Color.FromRgb(176, 190, 197);
            Visual = VisualMarker.Material;

            var mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 1
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = PlatformIdiom(new GridLength(80), new GridLength(100)) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header with title and back link
            var headerGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var titleLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            titleLayout.Children.Add(new Label
            {
                Text = "PreAdvise (Laden Details)",
                TextColor = HeaderBlue,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5),
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = PlatformFont("Lato-Regular"),
                FontSize = PlatformIdiom(14d, 21d)
            });
            headerGrid.Children.Add(titleLayout, 0, 0);

            var backLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            var backLabel = new Label
            {
                Text = "Back",
                TextColor = AlertRed,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 5, 10, 5),
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = PlatformFont("Lato-Regular"),
                FontSize = PlatformIdiom(14d, 21d)
            };
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += TapGestureRecognizer_Tapped;
            backLabel.GestureRecognizers.Add(backTap);
            backLayout.Children.Add(backLabel);
            headerGrid.Children.Add(backLayout, 1, 0);

            mainGrid.Children.Add(headerGrid, 0, 0);

            // Body with vessel details, entries and buttons
            var bodyGrid = new Grid { RowSpacing = 1 };
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var vesselGrid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(5)
            };
            for (int i = 0; i < 9; i++)
            {
                vesselGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            vesselGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            vesselGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            vesselGrid.Children.Add(CreateCaptionLabel("Vessel Code", 10d, 15d), 0, 0);
            vesselGrid.Children.Add(CreateValueLabel(), 1, 0);
            vesselGrid.Children.Add(CreateCaptionLabel("Vessel Name", 10d, 15d), 0, 2, 1, 2);
            vesselGrid.Children.Add(CreateValueLabel(), 0, 2, 2, 3);
            vesselGrid.Children.Add(CreateCaptionLabel("Voyage Number", 10d, 15d), 0, 3);
            vesselGrid.Children.Add(CreateValueLabel(), 1, 3);
            vesselGrid.Children.Add(CreateCaptionLabel("Year", 10d, 15d), 0, 4);
            vesselGrid.Children.Add(CreateValueLabel(), 1, 4);
            vesselGrid.Children.Add(CreateCaptionLabel("Vessel Operator", 10d, 15d), 0, 5);
            vesselGrid.Children.Add(CreateValueLabel(), 1, 5);
            vesselGrid.Children.Add(CreateCaptionLabel("LCT", 10d, 15d), 0, 2, 6, 7);
            vesselGrid.Children.Add(CreateValueLabel(), 0, 2, 7, 8);
            vesselGrid.Children.Add(CreateCaptionLabel("Fill up the fields below:", 12d, 18d), 0, 2, 8, 9);

            bodyGrid.Children.Add(vesselGrid, 0, 0);

            entryContainerNumber = CreateEntry("Container Number", "containerNumber");
            entryContainerSize = CreateEntry("ISO Code", "isoCode");
            entryMaxGrossWeight = CreateEntry("Max. Gross Weight", "maxGrossWeight");
            entrySealNo = CreateEntry("Seal No", "sealNo");
            entryBookingReference = CreateEntry("Booking Reference No.", "bookingReference");
            entryCommodity = CreateEntry("Commodity Code", "commodityCode");
            entryDeclaredGrossWeight = CreateEntry("Declared Gross Weight", "declaredGrossWeight");
            entryDamageCode = CreateEntry("Damage Code", "damageCode");
            entryShipper = CreateEntry("Shipper/Broker", "shipperBroker");
            entryPortOfDischarge = CreateEntry("Port Of Discharge", "portOfDischarge");
            entryContainerOperator = CreateEntry("Container Operator", "containerOperator");
            entryBillableParty = CreateEntry("Billable Party", "billableParty");
            entryContainerTareWeight = CreateEntry("Container Tare Weight", "tareWeight");
            entryStowFactor = CreateEntry("Stow Factor", "stowFactor");
            entryPlateNo = CreateEntry("Plate No", "plateNo");
            entryRemarks = CreateEntry("Remarks", "remarks");

            var entries = new[]
            {
                entryContainerNumber, entryContainerSize, entryMaxGrossWeight, entrySealNo,
                entryBookingReference, entryCommodity, entryDeclaredGrossWeight, entryDamageCode,
                entryShipper, entryPortOfDischarge, entryContainerOperator, entryBillableParty,
                entryContainerTareWeight, entryStowFactor, entryPlateNo, entryRemarks
            };

            var entryGrid = new Grid();
            for (int i = 0; i < entries.Length; i++)
            {
                entryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                entryGrid.Children.Add(entries[i], 0, i);
            }

            var entryLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 5, 10, 5)
            };
            entryLayout.Children.Add(entryGrid);

            var entryScroll = new ScrollView { Content = entryLayout };
            bodyGrid.Children.Add(entryScroll, 0, 1);

            var buttonGrid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(5)
            };
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            buttonGrid.Children.Add(CreateButton("Create", ButtonGray), 0, 0);
            buttonGrid.Children.Add(CreateButton("Clear", AlertRed), 1, 0);

            bodyGrid.Children.Add(buttonGrid, 0, 2);

            mainGrid.Children.Add(bodyGrid, 0, 1);

            // Footer with date, time and connection state
            var footerGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 0, 15, 5)
            };
            var footerLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var dateSpan = new Span();
            dateSpan.SetBinding(Span.TextProperty, "textDate");
            var timeSpan = new Span();
            timeSpan.SetBinding(Span.TextProperty, "textTime");
            var dateTime = new FormattedString();
            dateTime.Spans.Add(dateSpan);
            dateTime.Spans.Add(new Span { Text = " " });
            dateTime.Spans.Add(timeSpan);

            footerLayout.Children.Add(new Label
            {
                TextColor = DarkGray,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                FormattedText = dateTime,
                FontFamily = PlatformFont("Muli-Bold"),
                FontSize = PlatformIdiom(12d, 18d)
            });

            var connectionLabel = new Label
            {
                TextColor = DarkGray,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = PlatformFont("Muli-Light"),
                FontSize = PlatformIdiom(11d, 13d)
            };
            connectionLabel.SetBinding(Label.TextProperty, "connState");
            footerLayout.Children.Add(connectionLabel);

            footerGrid.Children.Add(footerLayout);
            mainGrid.Children.Add(footerGrid, 0, 2);

            var rootLayout = new StackLayout();
            rootLayout.Children.Add(mainGrid);
            Content = rootLayout;
        }

        /// <summary>
        /// Caption size is picked per idiom, so "Fill up the fields below:" can be larger than the
        /// field captions.
        /// </summary>
        private static Label CreateCaptionLabel(string text, double phoneSize, double tabletSize)
        {
            return new Label
            {
                Text = text,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = PlatformFont("Muli-Regular"),
                FontSize = PlatformIdiom(phoneSize, tabletSize)
            };
        }

        private static Label CreateValueLabel()
        {
            return new Label
            {
                TextColor = HeaderBlue,
                Text = "",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = PlatformFont("Lato-Bold"),
                FontSize = PlatformIdiom(12d, 18d)
            };
        }

        private static Entry CreateEntry(string placeholder, string member)
        {
            var entry = new Entry
            {
                Placeholder = placeholder,
                PlaceholderColor = DarkGray,
                TextColor = EntryTextColor,
                BackgroundColor = Color.White,
                ReturnType = ReturnType.Search,
                FontFamily = PlatformFont("Lato-Bold"),
                FontSize = PlatformIdiom(12d, 18d)
            };
            // For member "sealNo" the path becomes "preAdviseExportData.sealNo"; two-way mode
            // writes typed text back to that source property.
            entry.SetBinding(Entry.TextProperty, "preAdviseExportData." + member, BindingMode.TwoWay);
            return entry;
        }

        private static Button CreateButton(string text, Color color)
        {
            var button = new Button
            {
                Text = text,
                BackgroundColor = color,
                BorderColor = color,
                TextColor = Color.White,
                CornerRadius = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontFamily = PlatformFont("Muli-Bold"),
                FontSize = PlatformIdiom(14d, 21d)
            };
            // Both buttons share the isEnabled binding, so they enable and disable together.
            button.SetBinding(VisualElement.IsEnabledProperty, "isEnabled");
            return button;
        }

        private static string PlatformFont(string fontName)
        {
            var fontFamily = new OnPlatform<string>();
            fontFamily.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = fontName });
            // Android takes a "file#family" string, for example "Lato-Regular" becomes
            // "Lato-Regular.ttf#Lato-Regular", while iOS uses the bare name.
            fontFamily.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = fontName + ".ttf#" + fontName });
            // The implicit conversion resolves the value for the running platform here, at
            // creation time.
            return fontFamily;
        }

        /// <summary>
        /// For example, PlatformIdiom(14d, 21d) yields 14 on a phone and 21 on a tablet on iOS,
        /// Android or Windows.
        /// </summary>
        private static T PlatformIdiom<T>(T phone, T tablet)
        {
            var value = new OnPlatform<T>();
            value.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = new OnIdiom<T> { Phone = phone, Tablet = tablet } });
            value.Platforms.Add(new On { Platform = new List<string> { "Android", "Windows" }, Value = new OnIdiom<T> { Phone = phone, Tablet = tablet } });
            return value;
        }
    }
}
