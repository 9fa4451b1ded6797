using System.Globalization;
using FendaNex;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

public class TimeSpanPickerTests
{
    [Fact]
    public void Parses_a_value_string_and_shows_it_back_with_its_time_span()
    {
        Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        using var picker = new TimeSpanPicker();
        var origins = new List<TimeSpanPickerValueChangedEventArgs.OriginType>();
        picker.ValueChanged += (_, e) => origins.Add(e.Origin);

        picker.ValueString = "01.02:03:04";

        Assert.Equal(new TimeSpan(1, 2, 3, 4), picker.ValueTimeSpan);
        Assert.Equal("01.02:03:04", picker.ValueString);
        Assert.Equal([TimeSpanPickerValueChangedEventArgs.OriginType.External], origins);
    }

    [Fact]
    public void A_nonzero_day_count_keeps_the_day_field_shown_and_an_unchanged_value_raises_nothing()
    {
        using var picker = new TimeSpanPicker { ShowDays = false, ShowSeconds = false };
        picker.ValueTimeSpan = new TimeSpan(0, 5, 30, 0, 900);
        var raised = 0;
        picker.ValueChanged += (_, _) => raised++;

        Assert.False(picker.ShowDays);
        picker.ValueTimeSpan = new TimeSpan(0, 5, 30, 0);
        Assert.Equal(0, raised);

        picker.ValueTimeSpan = new TimeSpan(2, 0, 0, 0);
        Assert.True(picker.ShowDays);
        Assert.Equal(1, raised);
    }

    [Fact]
    public void A_value_string_shorter_than_four_two_digit_parts_is_refused()
    {
        using var picker = new TimeSpanPicker();
        Assert.Throws<ArgumentOutOfRangeException>(() => picker.ValueString = "01:02");
    }
}
