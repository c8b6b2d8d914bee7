/*
 * Two plain holders. buffEle records one change to an Ele, with its target, old and new values and
 * an op string. buffObj is a node with Next and Prec links around any object. Constructors neither
 * link nodes nor check arguments.
 */
namespace ARM
{
    public class buffEle
    {
        public Ele objRef;  // ссылка на элемент контрола
        public string op; // add, del, edit delend
        public  Ele oldE;
        public Ele newE;
        public buffEle(Ele refe, Ele newe, Ele olde, string o)
        {
            objRef = refe;
            oldE = olde;
            newE = newe;
            op = o;
        }


    }
   

   



    public class buffObj
    {
      
        public buffObj Next;
        public buffObj Prec;
        public object elem;

        public buffObj(object o)
        {
            elem = o;
         
        }
    }
  


}
