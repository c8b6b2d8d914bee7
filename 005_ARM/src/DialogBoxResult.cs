namespace ARM {
    /// Summary:
    ///     Represents variants of the message box dialog result
    internal enum DialogBoxResult {
        
        // Summary:
        //     Gets the first button.
        Button1 = 0,
        
        // Summary:
        //     Gets the second button.
        Button2 = 1,
        
        // Summary:
        //     Gets the third button.
        Button3 = 2,
    }
}
