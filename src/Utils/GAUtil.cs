namespace GenEngAttr.Utils
{
    public static class GAUtil
    {
        /// <summary>
        /// Two-bit base code: A=0, C=1, G=2, T=3; any other character gives 5, on which the
        /// n-gram window resets.
        /// </summary>
        public static int GetNum(char c)
        {
            switch (c)
            {
                case 'A': return 0;
                case 'C': return 1;
                case 'G': return 2;
                case 'T': return 3;
                default: return 5;
            }
        }
    }
}
