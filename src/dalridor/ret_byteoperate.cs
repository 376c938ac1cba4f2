/*
 * Holds an integer ret, an integer con_offset and a byte array result, set to 0, 0 and null on
 * construction.
 */
namespace dalridor
{
    public class ret_byteoperate
    {
        public int ret;

        public int con_offset;

        public byte[] result;

        public ret_byteoperate()
        {
            this.ret = 0;
            this.con_offset = 0;
            this.result = null;
        }
    }
}
