/*
 * Abstract base that gives subclasses a settable Name and requires each one to supply its own
 * ToString.
 */
namespace ARM
{
    public abstract class ecObject
    {
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        public abstract override string ToString();

        private string name;
    }

}
