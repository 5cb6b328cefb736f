
namespace Business.Entities.Entities
{
    /// <summary>
    /// The kind of shop the company file is set up for.
    /// </summary>
    public class software_type : PropertyChangedNotification
    {
        public long rowid { get; set; }
        public bool? IsMedical { get { return GetValue(() => IsMedical); } set { SetValue(() => IsMedical, value); } }
    }
}
