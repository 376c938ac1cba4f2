using System.Collections.Generic;

namespace dalridor
{
    public class singlebingurl
    {
        public string url;
    }

    public class bingurllist
    {
        public List<singlebingurl> list = new List<singlebingurl>();

        public void addurl(string url)
        {
            if (url == null || url.Length == 0)
            {
                return;
            }
            
            foreach (singlebingurl urll in list)
            {
                if (urll.url == url)
                {
                    return;
                }
            }

            singlebingurl urls = new singlebingurl();
            urls.url = url;
            list.Add(urls);
        }
    }
}
