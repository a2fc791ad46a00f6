/*
 * Groups minute, hour and am/pm text as private properties.
 */
namespace QuavoDor
{
    public class TimeSlot
    {
        string Minute { get; set; }
        string Hour { get; set; }
        string ampm { get; set; }
    }
}
