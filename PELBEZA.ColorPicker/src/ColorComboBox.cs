using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.ObjectModel;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace PELBEZA.ColorPicker
{
    /// <summary>
    /// Control to choose a color in combobox.
    /// </summary>
    [TemplatePart(Name = Element_ColorComboBox, Type = typeof(ComboBox))]
    public class ColorComboBox : Control
    {
        /// <summary>
        /// name of the element within the template
        /// </summary>
        public const string Element_ColorComboBox = "PART_ColorComboBox";


        /// <summary>
        /// Identifies SelectedItem dependency property
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(ColorComboBoxItem), typeof(ColorComboBox), new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedItemChanged)));

        /// <summary>
        /// Identifies the SeletedItemChanged routed event
        /// </summary>
        public static readonly RoutedEvent SeletedItemChangedEvent = EventManager.RegisterRoutedEvent("SeletedItemChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<ColorComboBoxItem>), typeof(ColorComboBox));

        /// <summary>
        /// Control element in visual tree.
        /// </summary>
        private ComboBox pColorComboBox;
        
        static ColorComboBox()
        {
            // Makes the control look up its default style keyed by its own type, which must
            // provide the part named PART_ColorComboBox.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorComboBox), new FrameworkPropertyMetadata(typeof(ColorComboBox)));
        }

        /// <summary>
        /// Constructor for color combo box..
        /// </summary>
        public ColorComboBox()
        {
            // Items must exist before SetDefaultColors runs, as that method clears and fills this
            // collection.
            Items = new ObservableCollection<ColorComboBoxItem>();

            SetDefaultColors();
        }

        /// <summary>
        /// selected color of control
        /// </summary>
        public Color SelectedColor
        {
            get 
            {
                if (SelectedItem == null)
                {
                    return Colors.Transparent;
                }
                else
                {
                    return SelectedItem.Color;
                }
            }
        }

        /// <summary>
        /// Selected control item
        /// </summary>
        public ColorComboBoxItem SelectedItem
        {
            get { return (ColorComboBoxItem)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Items on combo box
        /// </summary>
        public ObservableCollection<ColorComboBoxItem> Items
        {
            get;
            private set;
        }

        /// <summary>
        /// Called when [selected item changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // Any exception from a handler of the raised event is swallowed here, so subscribers
            // get no failure signal from the property setter.
            try
            {
                ColorComboBox control = (ColorComboBox)d;

                ColorComboBoxItem oldValue = (ColorComboBoxItem)args.OldValue;
                ColorComboBoxItem newValue = (ColorComboBoxItem)args.NewValue;

                control.OnSeletedItemChanged(oldValue, newValue);
            }
            catch (Exception)
            {
                // nothing todo
            }
        }

        /// <summary>
        /// Fires when the selected item is changed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<ColorComboBoxItem> SeletedItemChanged
        {
            add { AddHandler(SeletedItemChangedEvent, value); }
            remove { RemoveHandler(SeletedItemChangedEvent, value); }
        }


        /// <summary>
        /// Called when the selected item was changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnSeletedItemChanged(ColorComboBoxItem oldValue, ColorComboBoxItem newValue)
        {
            RoutedPropertyChangedEventArgs<ColorComboBoxItem> ev = new RoutedPropertyChangedEventArgs<ColorComboBoxItem>(oldValue, newValue);
            ev.RoutedEvent = ColorComboBox.SeletedItemChangedEvent;
            RaiseEvent(ev);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Throws if the template lacks PART_ColorComboBox or it is not a ComboBox; the cast is
            // not guarded.
            pColorComboBox = (ComboBox)GetTemplateChild(ColorComboBox.Element_ColorComboBox);
            // The inner ComboBox binds against this control, so the template can reach Items and
            // SelectedItem.
            pColorComboBox.DataContext = this;
            // Selected values of the inner ComboBox are the item colors rather than the items
            // themselves.
            pColorComboBox.SelectedValuePath = "Color";  

        }

        /// <summary>
        /// Sets the default colors.
        /// </summary>
        public void SetDefaultColors()
        {
            // Clearing first makes repeated calls reset the list instead of appending duplicates.
            this.Items.Clear();

            Items.Add(new ColorComboBoxItem("Weiß", Colors.White));
            Items.Add(new ColorComboBoxItem("Schwarz", Colors.Black));
            Items.Add(new ColorComboBoxItem("Grau", Colors.Gray));
            Items.Add(new ColorComboBoxItem("Hellgrau", Colors.LightGray));
            Items.Add(new ColorComboBoxItem("Rot", Colors.Red));
            Items.Add(new ColorComboBoxItem("Grün", Colors.Green));
            Items.Add(new ColorComboBoxItem("Blau", Colors.Blue));
            Items.Add(new ColorComboBoxItem("Cyan", Colors.Cyan));
            Items.Add(new ColorComboBoxItem("Magenta", Colors.Magenta));
            Items.Add(new ColorComboBoxItem("Gelb", Colors.Yellow));
            Items.Add(new ColorComboBoxItem("Violett", Colors.Purple));
            Items.Add(new ColorComboBoxItem("Orange", Colors.Orange));
            Items.Add(new ColorComboBoxItem("Braun", Colors.Brown));
            Items.Add(new ColorComboBoxItem("Weiß 50%", Color.FromArgb(128, 255, 255, 255)));
            Items.Add(new ColorComboBoxItem("Schwarz 50%", Color.FromArgb(128, 0, 0, 0)));
            Items.Add(new ColorComboBoxItem("Rot 50%", Color.FromArgb(128, 255, 0, 0)));
            Items.Add(new ColorComboBoxItem("Grün 50%", Color.FromArgb(128, 0, 255, 0)));
            Items.Add(new ColorComboBoxItem("Blau 50%", Color.FromArgb(128, 0, 0, 255)));

            // Every public static property of Colors is appended after the named entries, so
            // colors like Red appear twice, once per naming.
            Type t = typeof(Colors);
            System.Reflection.PropertyInfo[] prop = t.GetProperties();
            foreach (System.Reflection.PropertyInfo p in prop )
            {
                Items.Add(new ColorComboBoxItem(p.Name, (Color)p.GetValue(null, null)));
            }

            // Always selects the first entry, white, which raises SeletedItemChanged even during
            // construction.
            SelectedItem = Items[0];
        }

        /// <summary>
        /// Adds the color.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="name">The name.</param>
        private void AddColor(Color color, string name)
        {
            // Writes into the template ComboBox's own Items, not the Items collection, and needs
            // the template applied first.
            pColorComboBox.Items.Add(new ColorComboBoxItem(name, color));
        }

        /// <summary>
        /// Containses the color already in control.
        /// </summary>
        /// <param name="newColor">The new color.</param>
        /// <returns>
        /// 	<c>true</c> if [contains color] [the specified new color]; otherwise, <c>false</c>.
        /// </returns>
        private bool ContainsColor(Color newColor)
        {
            foreach(object item in pColorComboBox.Items)
            {
                ColorComboBoxItem cBoxItem = item as ColorComboBoxItem;

                if (cBoxItem != null)
                {
                    // Color equality compares all four channels, so a color with different alpha
                    // counts as absent.
                    if (cBoxItem.Color == newColor)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
