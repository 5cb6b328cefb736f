
namespace Business.Entities.Entities
{
    /// <summary>
    /// A unit of measure, with the decimal places its quantities take.
    /// </summary>
    public class Unit_type : PropertyChangedNotification
    {
        public long Id { get; set; }
        public string name { get { return GetValue(() => name); } set { SetValue(() => name, value); } }
        public string symbol { get { return GetValue(() => symbol); } set { SetValue(() => symbol, value); } }
        public float? decimal_part { get { return GetValue(() => decimal_part); } set { SetValue(() => decimal_part, value); } }
    }
}
