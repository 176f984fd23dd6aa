/*
 * Plain data record pairing a name with two integers, all three assigned together by the
 * constructor.
 */
namespace ae {
    
    
    public class LicenseEntry {
        
        public string Name;
        
        public int Number;
        
        public int Count;

        public LicenseEntry(string name, int number, int count) {
            this.Name = name;
            this.Number = number;
            this.Count = count;
        }
    }
}
