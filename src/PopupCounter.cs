namespace SimViewerBrowser
{
    class PopupCounter
    {
        private static int popUpCount = 0;
        private static readonly object popUpLock = new object();
        public static int getCount()
        {
            int retVal;
            lock (popUpLock)
            {
                retVal = popUpCount;
            }
            return retVal;
        }

        public static void increment()
        {
            lock (popUpLock) { 
                popUpCount++;
            }
        }
        public static void decrement()
        {
            lock (popUpLock)
            {
                popUpCount--;
            }
        }
    }
}
