/*
 * Fetches web pages over raw TCP sockets with hand-built HTTP/1.0 GET requests, either directly or
 * through an HTTP proxy. Callers first call initurl, which parses the URL and resolves the host to
 * an IPv4 address. They then call download or an autodownload overload. download sends the
 * request, gathers the reply through socketreceive and splits it into header text httphead and
 * body bytes htmlcontent. http_estate and head_estateline read the status and header lines from
 * it. autodownload follows 301/302 redirects, gunzips bodies and, in one overload, splices in text
 * some pages load from a .txt file.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using File=System.IO.File;
namespace dalridor
{
	/// <summary>
	/// Summary description for http.
	/// </summary>
	public class belnelix_http
	{
		public string sourceurl; //请求的url
		public string ip; //请求的ip
		public int port; //请求的端口
		public string host; //请求的主机地址
		public string childurl; //请求断的url;

		/// <summary>
		/// Raw header lines sent right after the request line in place of the built-in headers;
		/// download adds nothing after them, so they must end with the blank line that closes the
		/// request.
		/// </summary>
		public byte [] gethttphead;
		public byte [] htmlcontent;//请求结果内容
		/// <summary>
		/// Holds the status line through the closing CR LF CR LF; initurl resets it to empty.
		/// </summary>
		public string httphead ;//头文件
        string proxyip="";//代理ip,如果是“”则不用代理
        int proxyport=80;//代理端口，如果proxyip为“”则代理端口无效
		/// <summary>
		/// When non-null, and neither a proxy nor gethttphead is in use, download sends it as the
		/// Referer header.
		/// </summary>
		public string parenturl=null;//要下载的页面的父页面，默认页面下载没有令牌
 
		/// <summary>
		/// With no proxy, download connects to the ip and port set by initurl and builds its own
		/// headers.
		/// </summary>
		public belnelix_http()
		{
			gethttphead=null;
		}
		public belnelix_http(byte [] gethead)
		{
			gethttphead=gethead;
		}
        //使用代理的初始化方式
        public  belnelix_http(string ip,int port)
        {
            proxyip=ip;
            proxyport=port;
        }
		/// <summary>
		/// Reads the token between the first and second spaces of the status line, so "HTTP/1.1 302
		/// Found" gives 302. It returns 0 when httphead is empty, has fewer than two spaces or the
		/// token isn't numeric; a null httphead throws inside the try and also gives 0.
		/// </summary>
		public int http_estate()//获取头文件中的文件响应状态码
		{
			try
			{
				int offset;
				string temp;
				if(httphead=="")return 0;
				offset=httphead.IndexOf(" ",0);
				if(offset==-1)return 0;
				temp=httphead.Remove(0,offset+1);
				offset=temp.IndexOf(" ",0);
				if(offset==-1)return 0;
				temp=temp.Remove(offset);
				return Convert.ToInt32(temp);
			}
			catch
			{
				return 0;
			}
		}
		/// <summary>
		/// Splitting on both \r and \n leaves empty entries between lines, and those never match;
		/// index 0, the status line, is skipped. A line matches only when it starts with sign
		/// followed directly by a colon, compared case-sensitively, and the rest is trimmed, so
		/// "Location: /a" with sign "Location" gives "/a".
		/// </summary>
		public string head_estateline(string sign)//头文件sign字符串行
		{
			try
			{
				char[] spe={'\r','\n'};
				string [] strs=httphead.Split(spe);
				string str;
				if(strs.Length<=1)return "";
				sign+=":";
				for(int i=1;i<strs.Length;i++)
				{
					int offset=strs[i].IndexOf(sign,0);
					if(offset==0)
					{
						str= strs[i].Remove(0,sign.Length);
						str=str.Trim();
						return str;
						
					}
				}	
				return "";
			}
			catch
			{
				return "";
			}
		}
		public static string getdomain(string url)//从url的字符串中返回域名
		{
			try
			{
				Regex r =new Regex("(?<=http://)[^/?]*");
				Match m=r.Match(url);
				if(m.Success)
				{
					return m.Value; 
				}
				return null;
			}
			catch
			{
				return null;
			}
		}
		public bool initurl(string url)//从url的字符串中解析ip地址，端口等内
		{
			bool ret=false;
			sourceurl="";
			ip="";
			port=0;
			host="";
			childurl="";
			htmlcontent=null;
			httphead="";
			try
			{
				htmlcontent=null;
				httphead="";
				Regex r =new Regex("(?<=http://)[^/?]*",RegexOptions.IgnoreCase);
				Match m=r.Match(url);
				if(m.Success)
				{
					childurl=url.Remove(0,m.Index+m.Length);
					if(childurl.Length==0)childurl="/";
					string tem=m.Value;
					char [] chs={':'};
					string [] str=tem.Split(chs);
					// A port is read only when the host part splits into exactly two pieces;
					// otherwise port 80 is used and host keeps only the text before the first
					// colon.
					if(str.Length==2)
					{
						port=Convert.ToInt32(str[1]);
					}
					else
					{port=80;}
					host=str[0];
					ip=domain2ip(str[0]);
					if(ip==""&&proxyip=="")
						return ret;//域名解析不出来，用代理时由代理解析
					ret=true;
					sourceurl=url;
					return ret;
				}
				return ret;
			}
			catch
			{
				return false;
			}
		}
        //提交http请求
		public bool download()
		{

            // Multiplied by 10 before each attempt, so the first buffer is 200000 bytes and a
            // retry after socketreceive returns -2 (full buffer) uses 2000000.
            int revsi=20000;
			Socket server=null;
			try
			{
				bool retry=true;
				int contentcount=-1;
				byte [] ReceiveData =null;
				// Each pass opens a new connection and resends the whole request; only a -2 result
				// starts another pass, and any exception leaves through the catch.
				while(retry)
				{
					revsi=revsi*10;
					//建立自动IP
					IPAddress ipa=null;
					{
                        if(proxyip=="")
						{
							ipa=IPAddress.Parse(ip);
						}
						else
						{
							ipa=IPAddress.Parse(proxyip);
						}
						IPEndPoint ipep;
						if(proxyip=="")
						{
							ipep = new IPEndPoint(ipa,port);
						}
						else
						{
							ipep = new IPEndPoint(ipa,proxyport);
						}

						// Only IPv4 sockets are created, which is why domain2ip picks an
						// InterNetwork address.
						server = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
						server.Connect(ipep);
                        string head;
                        if(proxyip=="")
                        {
                            if(gethttphead==null)
                            {
                                if(parenturl==null)
                                    head=string.Format("GET {0} HTTP/1.0\r\nuser-agent: Opera/9.23 (Windows NT 5.1; U;zh-cn)\r\nAccept: */*\r\nHost: {1}\r\nConnection: close\r\n\r\n",childurl,host);
                                else
                                    head=string.Format("GET {0} HTTP/1.0\r\nReferer:{1}\r\nuser-agent: Opera/9.23 (Windows NT 5.1; U;zh-cn)\r\nAccept: */*\r\nHost: {2}\r\nConnection: close\r\n\r\n",childurl,parenturl,host);
                            }
                            else
                            {
                                // Custom header bytes are decoded with code page 936 and follow
                                // the request line directly, with no Host or Connection header
                                // added.
                                head=string.Format("GET {0} HTTP/1.0\r\n{1}",childurl,Encoding.GetEncoding(936).GetString(gethttphead));
                            }
                        }
                        else
                        {
                            // Through a proxy, the absolute sourceurl is the request target, and
                            // gethttphead and parenturl are not used.
                            head=string.Format("GET {0} HTTP/1.0\r\nuser-agent: Opera/9.23 (Windows NT 5.1; U;zh-cn)\r\nAccept: */*\r\nHost: {1}\r\nConnection: close\r\n\r\n",sourceurl,host);
                        }
						byte [] ThisSendData= Encoding.ASCII.GetBytes(head);

						server.Send(ThisSendData,ThisSendData.Length,System.Net.Sockets.SocketFlags.None);
                        ReceiveData= new byte[revsi];
                        Array.Clear(ReceiveData,0,revsi);
                        contentcount=dalridor.belnelix_http.socketreceive(server,ReceiveData,revsi);
						// The socket is shut down and closed after every receive, whatever the
						// result, before the retry decision.
						server.Shutdown(SocketShutdown.Both);
						server.Close();
                        if(contentcount==-2)
                            retry=true;
                        else
                            retry=false;
					}
				}
				// Zero bytes, or -1 from a timeout or socket error, both count as failure.
				if(contentcount<=0)return false;
				// CR LF CR LF ends the header block. httphead keeps it, and the body is the rest
				// up to contentcount: a 150-byte header block with contentcount 1150 gives a
				// 1000-byte htmlcontent.
				byte [] byf={13,10,13,10};
				int offset;
				offset=belnelix_byte_function.bytestr(ReceiveData,byf);
				if(offset==-1)
				{
					return false;
				}
				offset=offset+byf.Length;
				httphead =Encoding.ASCII.GetString(ReceiveData,0,offset);
				htmlcontent=new byte[contentcount-offset];
				Array.Copy(ReceiveData,offset,htmlcontent,0,contentcount-offset);
				return true;
			}
			catch 
			{
				//连不上、发送失败也要关掉socket
				if(server!=null)
					server.Close();
				return false;
			}
		}
		/// <summary>
		/// Reads into content until the peer closes the connection or the body length equals the
		/// Content-Length value, returning the total bytes read in both cases. It returns -2 once
		/// the buffer is full, so the caller can retry with a bigger one. It returns -1 on a socket
		/// error or after 10 seconds without data.
		/// </summary>
		public static int socketreceive(Socket client,byte[] content,int receivemaxlen)//client接收端，content收接收到的数据，receivemaxlen，允许接收的最大数据量,该函数仅作中间函数,向上层返回两种值
		{
			long ticks=DateTime.UtcNow.Ticks;
			long endticks=DateTime.UtcNow.Ticks;
			int conoff=0;
            int ln=0;
			byte [] enddou=Encoding.ASCII.GetBytes("\r\n\r\n");
			byte [] endl=Encoding.ASCII.GetBytes("\r\n");
			byte [] len=Encoding.ASCII.GetBytes("Content-Length: ");
			// Ticks are 100-nanosecond units, so dividing by 10000000 gives seconds. ticks is
			// reset after each received chunk, which makes this an inactivity limit rather than a
			// total one.
			while((endticks-ticks)/10000000L<10)
			{
				try
				{
					// Waits at most one second (1000000 microseconds) for readable data, so the
					// time limit is checked about once a second.
					if(client.Poll(1000000,SelectMode.SelectRead))
					{
                        ln=client.Receive(content,conoff,receivemaxlen-conoff,SocketFlags.None);
                        // Once conoff reaches the buffer size, the next Receive asks for zero
                        // bytes. This check comes before the ln==0 test, so a full buffer reports
                        // -2 instead of looking like a closed connection.
                        if(receivemaxlen==conoff)return -2;
						if(ln==0)return conoff;
						conoff+=ln;
						ln=0;
						ticks=DateTime.UtcNow.Ticks;
						int offset;
						int offset2;
						int contentlen;
						// The header end and the Content-Length label are searched from the start
						// of the buffer after every chunk. The label match is case-sensitive and
						// needs exactly one space after the colon. Example: headers ending at byte
						// 200 with Content-Length: 500 return once conoff is 700.
						offset=belnelix_byte_function.bytestr(content,enddou);
						if(offset!=-1)//赘请求头请求头处理
						{
							offset=offset+enddou.Length;
							offset2=belnelix_byte_function.bytestr(content,len);
							if(offset2!=-1)//存在Content-Length: 确定请求长度查询结束标志
							{
								contentlen=belnelix_byte_function.bytetoint(content,offset2+len.Length);
								if(contentlen==(conoff-offset))
								{
									return conoff;
								}
							}
						}

					}
				}
				catch
				{
					return -1;
				}
				endticks=DateTime.UtcNow.Ticks;
			}
			return -1;
		}
		public static bool ifip(string str)//判断字符串是否为ip地址
		{
			
			try
			{
				const string pattern="((?:(?:25[0-5]|2[0-4]\\d|((1\\d{2})|([1-9]?\\d)))\\.){3}(?:25[0-5]|2[0-4]\\d|((1\\d{2})|([1-9]?\\d))))";
				Regex r =new Regex(pattern);
				if(r.IsMatch(str))
				{
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Strings that ifip accepts are returned unchanged without a DNS lookup. Otherwise the
		/// first IPv4 address is returned. When there is none, Array.Find gives null, ToString
		/// throws, and the catch returns "" just as for a failed lookup.
		/// </summary>
		public static string domain2ip(string str)//把一个域名解析为ip地址
		{
			string ipstr="";
			if(ifip(str))//是ip直接返回
			{
				ipstr=str;
				return ipstr;
			}
			else
			{
				try
				{
					IPHostEntry domain;
					
					domain = Dns.GetHostEntry(str);
					IPAddress[] ipadd=domain.AddressList;
					ipstr=Array.Find(ipadd,a=>a.AddressFamily==AddressFamily.InterNetwork).ToString();//download()的socket只用IPv4
					return ipstr;
				}
				catch
				{
					return ipstr;//解析不出来返回""
				}
			}
		}
        /// <summary>
        /// Loops over download, decompressing gzip bodies in place, and returns true on status 200.
        /// On 301 or 302 it sets if_redirect and retargets with initurl. After six redirects
        /// trynumber exceeds 5, so the next response is fetched but discarded and false is
        /// returned; any other status or a failed download also returns false.
        /// </summary>
        public bool autodownload(ref bool if_redirect)//自动获取网页内容，响应200时返回true；if_redirect表示返回结果之前发生了web重定向
        {
            int trynumber=0;
            if_redirect=false;
            try
            {
                while(download())
                {
                    if(trynumber>5)
                        break;
                    int responsestateresult=http_estate();
                    // Decompression runs before the status check, so redirect and error bodies are
                    // unpacked too; only the exact value "gzip" triggers it.
                    string ctype=head_estateline("Content-Encoding");
                    ctype=ctype.Trim();
                    if(ctype=="gzip")
                    {
                        System.IO.MemoryStream compressedStream = new System.IO.MemoryStream();
                        compressedStream.Write(htmlcontent, 0, htmlcontent.Length);
                        compressedStream.Position = 0;
                        System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(compressedStream, System.IO.Compression.CompressionMode.Decompress);
                        System.IO.MemoryStream unCompressedStream = new System.IO.MemoryStream();
                        int index = 0, bufferSize = 100;
                        byte[] buffer = new byte[bufferSize];
                        // Copies 100 bytes at a time until Read returns 0 at the end of the
                        // stream.
                        while (true)
                        {
                            int bytesRead = gzipStream.Read(buffer, index, bufferSize);
                            if (bytesRead == 0)
                                break;
                            unCompressedStream.Write(buffer, 0, bytesRead);
                        }
                        compressedStream.Close();
                        gzipStream.Close();
                        int bb = (int)unCompressedStream.Length;
                        byte[] by = new byte[bb];
                        unCompressedStream.Position = 0;
                        unCompressedStream.Read(by, 0, bb);
                        unCompressedStream.Close();
                        htmlcontent = by;
                    }
                    if(responsestateresult==200)
                        return true;

                    if(responsestateresult==301||responsestateresult==302)
                    {
                        try
                        {
                            if_redirect=true;
                            string locationhttp=this.head_estateline("Location");
                            // bytes_addhttp receives the Location value and the current sourceurl
                            // as code page 936 bytes, and its decoded result becomes the next URL.
                            string fullurl=Encoding.GetEncoding(936).GetString(html_operate.bytes_addhttp(Encoding.GetEncoding(936).GetBytes(locationhttp),Encoding.GetEncoding(936).GetBytes(sourceurl)));
                            initurl(fullurl);
                            trynumber++;
                        }
                        catch
                        {
                            break;
                        }
                        continue;
                    }
                    break;
                }
                return false;
            }
            catch 
            {
                return false;
            }
        }
        //自动获取网页内容，并把部分站点以脚本加载的正文合并到页面中
        public bool autodownload()
        {
            int trynumber=0;
            try
            {
                while(download())
                {
                    if(trynumber>5)
                        break;
                    int responsestateresult=http_estate();
                    string ctype=head_estateline("Content-Encoding");
                    ctype=ctype.Trim();
                    if(ctype=="gzip")
                    {
                        System.IO.MemoryStream packedStream = new System.IO.MemoryStream();
                        packedStream.Write(htmlcontent, 0, htmlcontent.Length);
                        packedStream.Position = 0;
                        System.IO.Compression.GZipStream unzipStream = new System.IO.Compression.GZipStream(packedStream, System.IO.Compression.CompressionMode.Decompress);
                        System.IO.MemoryStream plainStream = new System.IO.MemoryStream();
                        int readoffset = 0, blocksize = 100;
                        byte[] block = new byte[blocksize];
                        while (true)
                        {
                            int readlen = unzipStream.Read(block, readoffset, blocksize);
                            if (readlen == 0)
                                break;
                            plainStream.Write(block, 0, readlen);
                        }
                        packedStream.Close();
                        unzipStream.Close();
                        int plainlen = (int)plainStream.Length;
                        byte[] plain = new byte[plainlen];
                        plainStream.Position = 0;
                        plainStream.Read(plain, 0, plainlen);
                        plainStream.Close();
                        htmlcontent = plain;
                    }
                    if(responsestateresult==200)
                    {
                        if(host.IndexOf("qidian.com")>=0||host.IndexOf("qdmm.com")>=0)
                        {
                            string contenttype=head_estateline("Content-Type");
                            string page="";
                            // Decodes as UTF-8 only when "utf-8" appears after the first character
                            // of Content-Type, as in "text/html; charset=UTF-8"; otherwise it uses
                            // code page 936.
                            if(contenttype.IndexOf("utf-8",StringComparison.CurrentCultureIgnoreCase)>0)
                                page=Encoding.UTF8.GetString(htmlcontent);
                            else
                                page=Encoding.GetEncoding(936).GetString(htmlcontent);
                            // When the match succeeds (ret is 1), scriptpos.result with ".txt"
                            // appended becomes the next URL, and con_offset is where the fetched
                            // text is inserted into page.
                            ret_stringoperate scriptpos=belnelix_distill_function.catchcontent(page,0,"<script[\\S\\s]*?src=[\"'](?=[^>\"']*?txt|[^>\"']*?TXT)","\\.txt[\"'][^>]*?>|\\.TXT[\"'][^>]*?>",false,false,false);
                            if(scriptpos.ret==1)
                            {
                                string pageurl=sourceurl;
                                // The nested autodownload overwrites host, ip, port, childurl,
                                // httphead and htmlcontent. Only sourceurl is restored afterwards,
                                // so the other fields describe the .txt request when this branch
                                // ends.
                                initurl(scriptpos.result+".txt");
                                if(autodownload())
                                    page=page.Insert(scriptpos.con_offset,string.Format("< down_2_ben >{0}< down_2_end >",Encoding.GetEncoding(936).GetString(htmlcontent)));
                                // Runs whether or not the extra text was fetched, so the page
                                // always comes back as code page 936 bytes, even if it arrived as
                                // UTF-8.
                                htmlcontent=Encoding.GetEncoding(936).GetBytes(page);
                                sourceurl=pageurl;
                            }
                        }
                        else if(host.IndexOf("bookabc.net")>=0)
                        {
                            string contenttype=head_estateline("Content-Type");
                            string page="";
                            if(contenttype.IndexOf("utf-8",StringComparison.CurrentCultureIgnoreCase)>0)
                                page=Encoding.UTF8.GetString(htmlcontent);
                            else
                                page=Encoding.GetEncoding(936).GetString(htmlcontent);
                            ret_stringoperate scriptpos=belnelix_distill_function.catchcontent(page,0,"outputTxt\\([\"'](?=[^>\"']*?txt|[^>\"']*?TXT)","\\.txt|\\.TXT",false,false,false);
                            if(scriptpos.ret==1)
                            {
                                // For this host group the file comes from a fixed server, not the
                                // page's own host, and its text replaces the whole page instead of
                                // being inserted.
                                initurl("http://txt.exbib.net:8090/u/txt/"+scriptpos.result+".txt");
                                if(autodownload())
                                    page=string.Format("< down_2_ben >{0}< down_2_end >",Encoding.GetEncoding(936).GetString(htmlcontent));
                            }
                            // Runs whether or not the pattern matched, so pages from this host
                            // group always come back as UTF-8 bytes.
                            htmlcontent=Encoding.UTF8.GetBytes(page);
                        }
                        return true;
                    }

                    // Unlike the other overload, redirects here aren't reported to the caller;
                    // after six, the next response is discarded and false is returned.
                    if(responsestateresult==301||responsestateresult==302)
                    {
                        try
                        {
                            string locationhttp=this.head_estateline("Location");
                            string fullurl=Encoding.GetEncoding(936).GetString(html_operate.bytes_addhttp(Encoding.GetEncoding(936).GetBytes(locationhttp),Encoding.GetEncoding(936).GetBytes(sourceurl)));
                            initurl(fullurl);
                            trynumber++;
                        }
                        catch
                        {
                            break;
                        }
                        continue;
                    }
                    break;
                }
                return false;
            }
            catch 
            {
                return false;
            }
        }
	}
}
