/*
 * Tells whether a picker value change came from user input (Internal) or a property setter
 * (External).
 */
using System;

namespace FendaNex {
  public class TimeSpanPickerValueChangedEventArgs : EventArgs {
    public enum OriginType {
      Internal,
      External
    }

    public TimeSpanPickerValueChangedEventArgs(OriginType type) {
      Origin = type;
    }

    public OriginType Origin { get; }
  }
}
