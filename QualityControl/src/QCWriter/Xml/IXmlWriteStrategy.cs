using System;

namespace QualityControl.QCWriter.Xml
{  
    /// <summary>
    /// Writes XML in steps. Elements are opened and closed in nested order, and close must be
    /// called last.
    /// </summary>
    public interface IXmlWriteStrategy
    {

        void startDocument();

        /// <summary>Write a value in the current open new element</summary>
        /// <param name="value">The value to write.</param>
		void writeValue(String value);


        /// <summary>Create a new element and open it</summary>
        /// <param name="elementName">The name of the element.</param>
        void openNewElement(String elementName);


        /// <summary>Writes an attribute in the current open element</summary>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="attributeValue">The value of the attribute.</param>
        void writeAttribute(String attributeName, String attributeValue);


        /// <summary>Close the current element</summary>
        void closeCurrentElement();


        /// <summary>
        /// Closes every element that is still open, innermost first.
        /// </summary>
        void closeAllOpenElements();


        /// <summary>End the document</summary>
        void endDocument();


        /// <summary>
        /// Flushes and releases the output. Nothing should be written after this call.
        /// </summary>
        void close();
    }
}
