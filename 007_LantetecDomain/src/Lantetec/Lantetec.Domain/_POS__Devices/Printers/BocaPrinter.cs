/*
 * Drives a Boca ticket printer over IP on top of PosDeviceBocaPrinter. OpenDevice sets up the IP
 * interface and loads a text template, falling back to built-in defaults. PrintTicket adds a cut
 * or no-cut command to the PrintData buffer and counts the ticket. ReleaseBatch then sends the
 * whole buffer in one raw print, retrying while the printer reports not connected. Purge clears
 * the buffer, the ticket count and the printing flag. Printer status changes from the interface
 * are forwarded as ticket-printed events.
 */
using Alvono.Base.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;
using Lantetec.Domain.Utils;

namespace Lantetec.Domain.PosDevices
{
    public class BocaPrinter : PosDeviceBocaPrinter
    {
        /// <summary>
        /// Set only after a template file has been parsed in full.
        /// </summary>
        private string CurrentTemplateName = string.Empty;
        private IBocaInterfaceLayer comlayer;
        private string IPAddress;

        /// <summary>
        /// Set true when ReleaseBatch starts and cleared by Purge. A Purge call made while the
        /// retry loop runs makes ReleaseBatch return on its next pass.
        /// </summary>
        private bool printing;
        private readonly IFileStorage _fileStorage;
        private readonly IGlobalState _globalState;
        private readonly ISyncWebApi _syncWebApi;

        public BocaPrinter(IFileStorage fileStorage, IGlobalState globalState, ISyncWebApi syncWebApi)
        {
            _fileStorage = fileStorage;
            _globalState = globalState;
            _syncWebApi = syncWebApi;
        }

        /// <summary>
        /// DeviceName is treated as the printer's IP address. LoadTemplate is called with the
        /// global template file name, and when it returns false the hard-coded default template
        /// from CreateTemplate is used, so opening reports Success either way.
        /// </summary>
        public override DeviceError OpenDevice(string DeviceName, string LogicalName, string Parameters)
        {
            DeviceLogger("Boca Printer Driver - Version 1.0");
            DeviceLogger($"Boca Printer Driver - IP Printer mode address {DeviceName}");

            IPAddress = DeviceName;
            comlayer = new BocaIPInterface();
            comlayer.PrintStatusChangedEvent += comlayer_PrintStatusChangedEvent;
            PrinterStatus = PrinterStatusList.NotConnected;

            if (!LoadTemplate(_globalState.BocaTemplateFileName))
            {
                CreateTemplate();
            }

            return DeviceError.Success;
        }

        /// <summary>
        /// Forwards interface events and passes true as the fourth argument only when the ticket
        /// number equals the batch size. For example, ticket 3 of 3 gives true and ticket 2 of 3
        /// gives false.
        /// </summary>
        private void comlayer_PrintStatusChangedEvent(int TicketNumber, int BatchSize, bool OutOfPaper,
            bool Disconnected)
        {
            TriggerTicketPrintedEvent(TicketNumber, BatchSize, OutOfPaper, TicketNumber == BatchSize, Disconnected);
        }

        /// <summary>
        /// Built-in default used when no template file could be loaded. Each {0} is a format slot
        /// for the field's value, and TicketCount also takes {1}.
        /// </summary>
        private void CreateTemplate()
        {
            CurrentTemplate = new BocaTemplate
            {
                InitializeCommand = "",
                DrawingCommands = "",
                Barcode1 = "<NR><RC350,950><X2><EL6>{0}<RC500,270><X2><EP6>{0}",
                Barcode2 = "",
                ProductInfo = "<F12><RC250,10>{0}",
                ProductSubInfo = "<F06><RC350,10>{0}",
                ValidText = "<F03><RC420,100><EI>   {0}   <DI>",
                InfoText = "",
                TicketCount = "<F02><HW2,1><RC560,270>Ticket {0} of {1}",
                ClosingCommands = ""
            };
        }

        /// <summary>
        /// Returns null when no template file name is set. It first looks for the file in
        /// ApplicationData. If the file is missing and a user is logged in, it fetches the bytes by
        /// BocaTemplateFileStoreItemId, saves them under the file name for next time and returns
        /// them in memory. Without a logged-in user, and on any exception, it returns null.
        /// </summary>
        public async Task<Stream> GetBocaTemplateStream()
        {
            try
            {
                if (String.IsNullOrEmpty(_globalState.BocaTemplateFileName))
                {
                    return null;
                }

                var stream = await _fileStorage.ReadAsStreamAsync(_globalState.BocaTemplateFileName, Environment.SpecialFolder.ApplicationData);

                if (stream == null)
                {
                    if (_globalState.LoggedUser != null)
                    {
                        var content = await _syncWebApi.GetSecondScreenImage(_globalState.BocaTemplateFileStoreItemId);
                        await _fileStorage.WriteBytesAsync(_globalState.BocaTemplateFileName, content);

                        return new MemoryStream(content);
                    }

                    return null;
                }

                return stream;

            }
            catch (Exception e)
            {
                return null;
            }


        }

        public override void CloseDevice()
        {
            PrinterStatus = PrinterStatusList.NotInitialized;
        }

        public void SetPrinterStatus(PrinterStatusList status)
        {
            PrinterStatus = status;
        }

      

        /// <summary>
        /// The stream always comes from the global template file name, and TemplateFile is only
        /// logged and stored. The method blocks on the async fetch. A null stream makes the
        /// StreamReader constructor throw, which the outer catch turns into false.
        /// </summary>
        public override bool LoadTemplate(string TemplateFile)
        {
            DeviceLogger("Boca Printer - Loading template");
            var rtrn = "Bocaprinter LoadTemplate - ";
            try
            {
                var fileStream = GetBocaTemplateStream().Result;

                var template = new BocaTemplate();
                string line;
                PropertyInfo tagProperty = null;
                var sr = new StreamReader(fileStream);


                // Line kinds: ';' starts a comment, '.' selects a template property, '*' appends
                // text to the selected property, and any other line is ignored.
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.StartsWith(";")) //Comment line
                    {
                    }
                    else if (line.StartsWith("."))
                    {
                        string[] parameterList = null;

                        // Example: ".InfoText, 40, 3 ; wrap" loses its comment, then splits at the
                        // first comma into the parameters "40" and "3" and the name "InfoText".
                        if (line.Contains(";")) //Remove comments from line
                            line = line.Substring(0, line.IndexOf(';'));

                        if (line.Contains(",")) //Check if there are parameters
                        {
                            parameterList = line.Substring(line.IndexOf(',') + 1).Split(',');
                            line = line.Substring(0, line.IndexOf(","));
                        }

                        line = line.Trim();
                        var propertyName = line.Substring(1).Trim();

                        // Resolved by reflection, so the name must match a public writable
                        // instance property of BocaTemplate exactly. Any other name aborts the
                        // whole load.
                        tagProperty = template.GetType()
                            .GetProperty(propertyName,
                                BindingFlags.Public | BindingFlags.Instance); //for example .InfoText

                        if (tagProperty == null || !tagProperty.CanWrite)
                        {
                            DeviceLogger($"{rtrn}invalid property {TemplateFile}");
                            return false;
                        }

                        //Check for parameters, such as bounding boxes for lines that need to be word wrapped
                        if (parameterList != null && parameterList.Length > 0)
                        {
                            for (var i = 0; i < parameterList.Length; i++)
                                parameterList[i] = parameterList[i].Trim();

                            //in most cases, the parameters[0] is = MaxWidth and [1]= number of lines 
                            switch (propertyName)
                            {
                                case "InfoText":
                                    // A missing second parameter or a non-numeric value makes
                                    // int.Parse or the indexer throw, and the outer catch then
                                    // returns false.
                                    template.InfoTextFormatting = new TemplateInfo
                                    {
                                        MaxWidth = int.Parse(parameterList[0]),
                                        MaxLines = int.Parse(parameterList[1])
                                    };
                                    if (template.InfoTextFormatting.MaxWidth < 10)
                                    {
                                        DeviceLogger($"{rtrn}Invalid property parameter for {propertyName}, minumum width is 10");
                                        return false;
                                    }

                                    break;
                                case "ProductInfo":
                                    template.ProductInfoFormatting = new TemplateInfo
                                    {
                                        MaxWidth = int.Parse(parameterList[0]),
                                        MaxLines = int.Parse(parameterList[1])
                                    };
                                    if (template.ProductInfoFormatting.MaxWidth < 10)
                                    {
                                        DeviceLogger($"{rtrn}Invalid property parameter for {propertyName}, minumum width is 10");
                                        return false;
                                    }

                                    break;
                            }
                        }
                    }
                    else if (line.StartsWith("*")) //Data line
                    {
                        // A data line is only valid after a '.' line has chosen a property.
                        if (tagProperty == null)
                        {
                            DeviceLogger($"{rtrn}no section specified, line {line}");
                            return false;
                        }

                        line = line.TrimEnd();

                        // $[EOL]$ markers are dropped and $[LF]$ becomes a line break. Semicolons
                        // are kept here because comments are stripped only from '.' lines.
                        line = line.Replace("$[EOL]$", "").Replace("$[LF]$", Environment.NewLine);
                        var value = line.Substring(1); //Remove * from text
                        var currentValue = string.Empty;
                        var currentPropertyValue = tagProperty.GetValue(template, null);
                        if (currentPropertyValue != null)
                            currentValue = currentPropertyValue.ToString();

                        // Several '*' lines in a row are concatenated, so "*Ab" followed by "*cd"
                        // gives "Abcd".
                        currentValue += value;

                        try
                        {
                            //Some conversions will fail but keep on going as the object can be non-essential information
                            //like a sub product description that drops to the next line if it does not fit into one
                            var newValue = Convert.ChangeType(currentValue, tagProperty.PropertyType);
                            //Convert type to match property
                            tagProperty.SetValue(template, newValue, null);
                        }
                        catch
                        {
                        }
                    }
                }

                sr.Close();
                // The template is swapped in only after the whole file parsed, so a failed load
                // leaves the previous CurrentTemplate in place.
                CurrentTemplate = template;
                CurrentTemplateName = TemplateFile;
            }
            catch (Exception e)
            {
                DeviceLogger("Boca Printer - Error Loading template");
                DeviceLogger(e.Message);
                DeviceLogger(e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Print ticket is done by merely mounting the template.
        ///     Release batch is the command to send all data to the printer
        /// </summary>
        /// <param name="PaperCut">Set to true to automatically cut the paper</param>
        public override void PrintTicket(bool PaperCut)
        {
            DeviceLogger("Boca Printer - PrintTicket");

            // "<p>" is used when PaperCut is true and "<q>" otherwise. Only this command is
            // appended here; nothing is sent until ReleaseBatch.
            var paperCutStr = PaperCut ? "<p>" : "<q>";

            BatchNumberOfTickets++;
            PrintData.AddRange(Encoding.ASCII.GetBytes(paperCutStr));
            DeviceLogger(Encoding.ASCII.GetString(PrintData.ToArray()));
        }

        /// <summary>
        /// Loops until a print attempt ends without Error or the interface stops reporting
        /// NotConnected. A failed connect reports a disconnected event with 0 of
        /// BatchNumberOfTickets and waits 100 ms before the next try. An Error result disconnects
        /// and loops again if the status still says NotConnected.
        /// </summary>
        public override PrintResults ReleaseBatch()
        {
            DeviceLogger("Boca printer release batch");
            FinalizeBatch();
            printing = true;

            var printRes = PrintResults.Pending;
            do
            {
                if (!comlayer.Connect(IPAddress))
                {
                    DeviceLogger("Could not connect");
                    PrinterStatus = PrinterStatusList.NotConnected;
                    TriggerTicketPrintedEvent(0, BatchNumberOfTickets, false, false, true);
                    Thread.Sleep(100);
                }
                else
                {
                    printRes = comlayer.PrintRaw(PrintData.ToArray(), BatchNumberOfTickets);
                    if (printRes != PrintResults.Error) break;
                    comlayer.Disconnect();
                }

                // Returning here skips the Purge below, because the flag is only false when Purge
                // has already run.
                if (!printing)
                    return printRes;
            } while (comlayer.BocaPrinterStatus == PrinterStatusList.NotConnected);

            // Clears the buffer and ticket count once the batch has been sent or the loop has
            // ended.
            Purge();

            return printRes;
        }

        /// <summary>
        /// Replacing PrintData with a new list leaves the batch empty, ready for the next
        /// PrintTicket calls.
        /// </summary>
        public override void Purge()
        {
            printing = false;
            PrintData = new List<byte>();
            BatchNumberOfTickets = 0;
        }
    }
}
