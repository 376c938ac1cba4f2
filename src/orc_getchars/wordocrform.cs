/*
 * Runs recognition over a queue of images on a background thread while a 500 ms timer shows
 * progress and closes the form. Load sums the expected line count, starts one worker and enables
 * the timer. The worker takes images off imglist under lockobject until the queue is empty.
 * threadnum, raised and lowered by the worker, tells the timer when to close.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace orc_getchars
{
    public partial class wordocrform : Form
    {
        /// <summary>
        /// Guards imglist and threadnum, which the worker and the UI thread both use.
        /// </summary>
        object lockobject = new object();
        public personchangechar userchar = new personchangechar();
        public List<imgcharlist> imglist = new List<imgcharlist>();
        int ocrlinenum = 0;
        int totalocrnum = 0;
        int totalnum = 0;
        public int threadnum = 0;
        public wordocrform()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Removes and returns the head of the queue, or null once it is empty, which tells the
        /// worker to stop.
        /// </summary>
        imgcharlist getneedocr()
        {
            lock (this.lockobject)
            {
                if (imglist.Count == 0)
                    return null;
                imgcharlist tmp = imglist[0];
                imglist.Remove(tmp);
                return tmp;
            }
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (threadnum == 0)
            {
                this.timer1.Enabled = false;
                this.Close();
            }
            else
            {
                // Integer percent of lines done; e.g. 50 of 200 lines gives 25.
                int rate = (ocrlinenum + totalocrnum) * 100 / totalnum;
                pb_ocrword.Value = rate;
                label2.Text = string.Format("({0}/{1}行)", ocrlinenum + totalocrnum, totalnum);
            }
        }
        void ocrthread()
        {

            lock (lockobject)
            {
                threadnum++;
            }
            while (true)
            {
                imgcharlist imgtmp = getneedocr();
                if (imgtmp == null) break;
                imgtmp.findchar(imgtmp.defaultword, ref ocrlinenum, userchar.list);
                totalocrnum += ocrlinenum;
            }
            lock (lockobject)
            {
                threadnum--;
            }
        }
        private void wordocrform_Load(object sender, EventArgs e)
        {
            if (this.imglist.Count == 0)
                this.Close();
            foreach (imgcharlist tmp in imglist)
            {
                totalnum += tmp.charslistfromimg.chars.Count;
            }
            Thread thread = new Thread(new ThreadStart(ocrthread));
            thread.Start();
            timer1.Enabled = true;
        }
    }
}
