/*
 * Shared declarations: two event delegate signatures, the node, page and group-resize kinds, and a
 * serializable record of who edited a project and when.
 */
namespace ARM {
    using System;
    
    public delegate void ObjectSelected(object sender, PropertyEventArgs e);
    
    public enum NodeType {
        /// <summary>
        /// Set to -1, so ntGroup takes 0 and the later members follow.
        /// </summary>
        ntUnknown = -1,
        ntGroup,
        ntScheme,
        ntElem,
    }
    
    [System.Serializable()]
    public struct ProjEdit {
        
        public DateTime dtEdit;
        
        public string userName;
    }
    
    public enum OnGroupResize {
        Move,
        Resize,
        Nothing,
    }
    
    public delegate void OptionChanged(object sender, OptionEventArgs e);
    
    public enum PageType {
        ptPROJECT,
        ptSCHEME,
        ptTREND,
    }
}
