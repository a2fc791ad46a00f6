/*
 * Pairs a reminder option's display name with an integer value.
 */
namespace QuavoDor
{
    public class ReminderSlot
    {
        public string Name { get; set; }
        public int Value { get; set; }
    }
}
