namespace ObneRia.Nop.Framework.ViewLocations
{
    /// <summary>
    /// A controller whose views fall back to those of the controller it copies.
    /// </summary>
    public class DuplicateControllerInfo
    {
        public string DuplicateControllerName { get; set; }

        public string DuplicateOfControllerName { get; set; }
    }
}
