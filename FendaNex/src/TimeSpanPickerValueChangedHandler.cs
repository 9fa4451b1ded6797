/*
 * Handler signature for the picker's ValueChanged event, carrying sender and origin.
 */
namespace FendaNex {
  public delegate void TimeSpanPickerValueChangedHandler(object sender, TimeSpanPickerValueChangedEventArgs e);
}
