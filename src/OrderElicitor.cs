using System.Xml;

namespace OrderElicitation
{
    /// <summary>
    /// Contract for producing questions for crew captains as XML and reading their answers back
    /// into the vendor data.
    /// </summary>
    public interface OrderElicitor
    {
        // returns questions for the captains as a XmlDocument
        XmlDocument getQuestions(VendorsInfo vi, int questionCount);

        //takes answers to the captains' questions as a XmlDocument
        void interpretAnswers(XmlDocument d, VendorsInfo vi);
    }
}
