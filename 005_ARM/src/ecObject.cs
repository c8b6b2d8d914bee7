/*
 * Abstract base that gives derived objects a settable Name and makes them define their own
 * ToString.
 */
namespace ARM
{
    public abstract class ecObject
    {
        private string name;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public abstract override string ToString();
    }
}
