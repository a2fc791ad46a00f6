/*
 * Summarizes a training program: its ID, name, overall duration, total price and publish flag.
 */
namespace QuavoDor
{
    public class TrainingProgramDetail
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public decimal OverallDuration { get; set; }
        public double TotalPrice { get; set; }
        public bool IsPublish { get; set; }
    }
}
