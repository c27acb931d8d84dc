/*
 * Groups three public string fields; the class has no behaviour.
 */
namespace KaimonoToExcel
{
    public class userinfo
    {
        public string shop;
        public string uid;
        public string pass;
    }
}
