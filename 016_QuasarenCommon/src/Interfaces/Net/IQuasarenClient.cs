using System;
using Quasaren.Common;
using Quasaren.Common.Base.Net;
using Quasaren.Common.Base;
using Quasaren.Common.Interfaces.Net;

/// Najwazniejszy delegat co zostanie szeroko wykorzystywany w systemie komunikacji
/// wszystkie nowe obiekty systemu przychodza tym zdarzeniem
/// delegate w public QuasarenObjects nie sa wpiete w system

namespace Quasaren.Common.Interfaces.Net
{
    /// <summary>
    /// The object is passed by ref, so a handler can replace it and later handlers see the
    /// replacement.
    /// </summary>
    public delegate void NewObject(object sender, ref object o);

    /// <summary>
    /// Network connection to a peer. Byte counters are split into header and data parts.
    /// </summary>
    public interface IClient
    {
        /// <summary>
        /// An int counter can hold at most 2,147,483,647 bytes, about 2 GiB.
        /// </summary>
        int ByteRead { get; }
        int ByteReadData { get; }
        int ByteReadHeader { get; }
        int ByteSend { get; }
        int ByteSendData { get; }
        int ByteSendHeader { get; }
        DateTime ConnectionBegin { get; }
        bool CryptConnection { get; set; }
        string Key { get; set; }
        string KeyData { get; set; }
        string Login { get; set; }

        void SendObject(object o);

        string StatString { get; }
        IDClient DClient { get; set; }

        ///strategia systemu przekazywania requestow i remote obiektow wyrazona przez
        /// jedno zdarzenie ktore wyswietla cale drzewo obiektow naokolo, oprogramowanie
        /// nadal musi dostarczyc systemowi OClass odpowiednie obiekty i zapewnic zawieranie 
        /// dostarczanych obiektow w systemie OClass

        event NewObject EventNewObject;
        QuasarenObject LocalRoot { get; set; }
    }

    public interface IDClient
    {
        /// <summary>
        /// The channel is passed by ref. RemoveStreamChanel later takes an int channel number.
        /// </summary>
        int AddStreamChanel(ref StreamChanel sChanel);
        int RemoveStreamChanel(int chanel);
        /// <summary>
        /// Close połączenia, wykorzystanie gdy połączenie jest naturalnie zamykane nie powoduje to
        /// wygenerowania zdarzenia, należy poinformować odpowiednie obiekty że połączenie jest zamykane naturalnie
        /// </summary>
        void Close();

        int ByteRead { get; }
        int ByteReadData { get; }
        int ByteReadHeader { get; }
        int ByteSend { get; }
        int ByteSendData { get; }
        int ByteSendHeader { get; }
    }
}
