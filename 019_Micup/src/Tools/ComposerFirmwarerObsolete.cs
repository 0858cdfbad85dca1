using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Ionic.Zip;
using System.Collections.Generic;
using System.Linq;
using Ionic.Crc;

namespace Tools
{
    public class ComposerFirmwarerObsolete
    {

        private const string VersionInfoEntryName = "Version.txt";      // имя файла с информацией об архиве
        private const string FirmwareEntryName = "mka.bin";             // имя файла с прошивкой
        private const string DisplayEntryName = "MKA.tft";              // имя файла с гарфикой
        private const int PacketSize = 128;                             // размер пакета для передачи исполняемого кода на дисплей
        private EventHandler<FirmwarerStatus> UpdatedEvent;             // событие обновления текущего состояния прошивки

        public static List<string> GetSerialPorts()
        {
            return SerialPort.GetPortNames().ToList();
        }

        public event EventHandler<FirmwarerStatus> Updated
        {
            add { UpdatedEvent += value; }
            remove { UpdatedEvent -= value; }
        }

        private readonly Dictionary<FirmWareCommands, (string, string)> Commands = new Dictionary<FirmWareCommands, (string, string)>()  // словарь с командами и их ответами
        {
            { FirmWareCommands.GET_PRINTER_VERSION, ("\x1B_mka_version?", "\x1B_mka_version=") },
            { FirmWareCommands.GET_PRINTER_FIRMWARE_VERSION, ("?version", "version is ") },
            { FirmWareCommands.GET_PRINTER_MACHINE_NAME, ("?machine", "machine is ") },
            { FirmWareCommands.PRINTER_FIRWARE_UPDATE_STARTED, ("TalretoBoot2Prod", "") },
            { FirmWareCommands.DISPLAY_FIRMWARE_UPDATE_STARTED, ("TalretoTFTUpload", "ready for") },
            { FirmWareCommands.DISPLAY_FIRMWARING, ("", "ready for") }
        };

        // начало прошивки принтера

        public (FirmwarerCode, string) FirmIt(string port, string pathFirmware, bool devMode = false)
        {
            SerialPort serial = null;
            CrcCalculatorStream firmwareStream = null;
            StreamReader reader = null;
            string firmwareVersion;
            Process babeldue = null;
            string tempDir = null;

            try
            {
                serial = new SerialPort(port, 115200) { Encoding = Encoding.ASCII, DtrEnable = true, RtsEnable = true };

                serial.Open();  // открываем текущий порт для обмена с принтером

                if (!devMode)    // если не в режиме разработки
                {
                    serial.DiscardInBuffer();   // очищаем входной буффер

                    // отвечает ли принтер
                    if (!WaitForResponse(serial, "\x1B_mka_ready", 60))   // если не получили ответ от принтера
                        return (FirmwarerCode.PRINTER_NOT_READY, "");                    // уходим

                    UpdatedEvent?.Invoke(this, FirmwarerStatus.PRINTER_READY);  // генерируем событие, что принтер готов к обновлению

                    Thread.Sleep(5000); // ждём, пока стартанёт загрузчик

                    // перед проверкой модели делаем TimeOut, т.к. принтер после входа в загрузчик не сразу отвечает
                    serial.DiscardInBuffer();   // чистим входной буффер

                    serial.WriteLine(Commands[FirmWareCommands.GET_PRINTER_VERSION].Item1);    // запрашиваем версию железа принтера

                    // если ничего не получили
                    if (WaitForResponse(serial, 60, Commands[FirmWareCommands.GET_PRINTER_VERSION].Item2).Item2)
                        return (FirmwarerCode.PRINTER_MODEL_CANT_BE_RECEIVED, "");  // уходим

                    serial.DiscardInBuffer();   // чистим входной буфер

                    serial.WriteLine(Commands[FirmWareCommands.GET_PRINTER_MACHINE_NAME].Item1);   // запрашиваем версию прошивки принтера

                    if (WaitForResponse(serial, 10, Commands[FirmWareCommands.GET_PRINTER_MACHINE_NAME].Item2).Item2) // если не прислал версию прошивки иди программой не отвечает 
                        return (FirmwarerCode.PRINTER_MODEL_CANT_BE_RECEIVED, ""); // уходим

                    UpdatedEvent?.Invoke(this, FirmwarerStatus.PRINTER_MODEL_VERIFIED);  // генерируем событие проверки модели принтера
                }
                else  // если в режиме разработки
                {
                    // генерируем события
                    UpdatedEvent?.Invoke(this, FirmwarerStatus.PRINTER_READY);
                    UpdatedEvent?.Invoke(this, FirmwarerStatus.PRINTER_MODEL_VERIFIED);
                }
                // извлекаем файлы из архива 
                using (ZipFile Archive = ZipFile.Read(pathFirmware))
                {
                    ZipEntry VersionInfoEntry = Archive[VersionInfoEntryName];  // ищем в архиве файл с верисей прошики
                    if (VersionInfoEntry == null)   // если его нема
                        return (FirmwarerCode.FIRMWARE_FILE_INCORRECT, ""); // выходим

                    // извлекаем версию
                    firmwareStream = VersionInfoEntry.OpenReader();
                    reader = new StreamReader(firmwareStream);
                    reader.ReadLine();  // пропускаем HardwareVersion
                    firmwareVersion = reader.ReadLine();    // сохраняем версию ПО
                    reader.Close();
                    firmwareStream.Close();

                    ZipEntry Firmware = Archive[FirmwareEntryName]; // извлекаем файл с прошивкой
                    if (Firmware == null)   // если файла с прошивкой нема
                        return (FirmwarerCode.FIRMWARE_FILE_INCORRECT, ""); // уходим

                    // разархивируем файл с прошивкой
                    tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());   // генерируем путь до временной папки, в которую извлечём прошивку
                    Directory.CreateDirectory(tempDir); // создаём временную папку
                    Firmware.Extract(tempDir, ExtractExistingFileAction.OverwriteSilently); // извлекаем файл с прошивкой

                    // подготавливаем параметры запуска babel
                    string pathBabelDue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "babeldue.exe");
                    string pathFirmwareOnDisk = Path.Combine(tempDir, FirmwareEntryName);
                    string babelDueArgs = $"-D {port} \"{pathFirmwareOnDisk}\" -e -w -v -b -R"; // аргументы для программы прошивки                             
                    ProcessStartInfo babelDueInfo = new ProcessStartInfo { FileName = pathBabelDue, WindowStyle = ProcessWindowStyle.Normal, Arguments = babelDueArgs };

                    serial.WriteLine(Commands[FirmWareCommands.PRINTER_FIRWARE_UPDATE_STARTED].Item1);  // отправляем принтеру команду обновления прошивки

                    babeldue = new Process();   // создаём новый процесс

                    babeldue.StartInfo = babelDueInfo;  // загружаем в процесс параметры запуска 
                    serial.Close(); // закрываем порт, чтобы обеспечить доступ к порту для babeldue.exe

                    // подготавливаем порт для прошивки и запускаем процесс
                    serial.BaudRate = 1200;
                    serial.Open();
                    Thread.Sleep(1000); // ждём секунду перед запуском
                    serial.Close();
                    serial.BaudRate = 115200;

                    babeldue.Start();   // запускаем процесс

                    while (!babeldue.HasExited) { }
                    int Status = babeldue.ExitCode; // получаем статус работы процесса
                    babeldue.Close();   // закрываем процесс

                    switch (Status)    // в случае, если были какие-либо ошибки в процессе прошивки
                    {
                        case 1: return (FirmwarerCode.UPLOADING_ERROR, "");
                        case 2: return (FirmwarerCode.FIRMWARE_NOT_VERIFIED, "");
                        case 0: UpdatedEvent?.Invoke(this, FirmwarerStatus.FIRMWARE_VERIFIED); break;  // информируем о том, что прошивка успешно проверена
                    }

                    // прошивка прошла успешно. Запускаем её на выполнение
                    Thread.Sleep(2000);    // даём немного времени принтеру                               

                    serial.Open();  // открываем порт

                    if (!WaitForResponse(serial, "\x1B_mka_ready", 60))    // если прошивка недоступна
                        return (FirmwarerCode.DISPLAY_NOT_READY, "");   // уходим

                    Thread.Sleep(5000); // ждём, пока прошивка запустится

                    ZipEntry Display = Archive[DisplayEntryName];   // извлекаем файл с прошивкой дисплея
                    if (Display == null)   // если файла с прошивкой нема
                        return (FirmwarerCode.DISPLAY_FILE_INCORRECT, ""); // уходим

                    // разархивируем файл с прошивкой дисплея
                    Display.Extract(tempDir, ExtractExistingFileAction.OverwriteSilently); // извлекаем файл с прошивкой

                    int BytesWriting = 0;  // переменная для учёта записи данных в дисплей
                    byte[] bytearray = new byte[PacketSize];    // чанк для байтов с прошивкой

                    string ExtractPath = Path.Combine(tempDir, DisplayEntryName);
                    byte[] DisplayBinary = File.ReadAllBytes(ExtractPath);

                    serial.DiscardInBuffer();
                    (string, bool) Answer;
                    serial.WriteLine(Commands[FirmWareCommands.DISPLAY_FIRMWARE_UPDATE_STARTED].Item1 + "=" + DisplayBinary.Length);

                    Answer = WaitForResponse(serial, 20, Commands[FirmWareCommands.DISPLAY_FIRMWARE_UPDATE_STARTED].Item2);

                    if (Answer.Item2)
                    {
                        for (int retry = 0; retry < 4; retry++)
                        {
                            serial.DiscardInBuffer();

                            serial.WriteLine(Commands[FirmWareCommands.DISPLAY_FIRMWARE_UPDATE_STARTED].Item1 + "=" + DisplayBinary.Length);

                            Answer = WaitForResponse(serial, 10, Commands[FirmWareCommands.DISPLAY_FIRMWARE_UPDATE_STARTED].Item2);

                            if (!Answer.Item2)
                                break;
                        }

                        // если дисплей так и не ответил готовностью
                        if (Answer.Item2)
                            return (FirmwarerCode.DISPLAY_NOT_READY, "");
                    }

                    // отправляем данные дисплею
                    serial.DiscardInBuffer();
                    UpdatedEvent?.Invoke(this, FirmwarerStatus.DISPLAY_READY);  // генерируем событие готовности дисплейной прошивки принять данные

                    for (int i = 0; i < DisplayBinary.Length; i++)    // бежим по данным прошивки
                    {
                        bytearray[BytesWriting++] = DisplayBinary[i];                       // кладём в чанк байт данных
                        if (BytesWriting == PacketSize)        // если заполнили чанк
                        {
                            serial.Write(bytearray, 0, PacketSize);    // записываем порцию байт на дисплей
                            Answer = WaitForResponse(serial, 10, Commands[FirmWareCommands.DISPLAY_FIRMWARING].Item2);
                            if (Answer.Item2)            // если произошла ошибка или не дождались ответа
                                return (FirmwarerCode.DISPLAY_FIRMWARING_ERROR, "");      // уходим
                            BytesWriting = 0;   // обнуляем счётчик записанных байт
                        }
                    }

                    Directory.Delete(tempDir, true);    // очищаем за собой
                    tempDir = null;

                    if (BytesWriting > 0) // досылаем тк если не кратно 128 байта, то остались несколько байт в буфере
                    {
                        serial.Write(bytearray, 0, BytesWriting);
                        Answer = WaitForResponse(serial, 10, Commands[FirmWareCommands.DISPLAY_FIRMWARING].Item2);

                        if (Answer.Item2)            // если произошла ошибка или не дождались ответа
                            return (FirmwarerCode.DISPLAY_FIRMWARING_ERROR, "");      // уходим
                    }

                    UpdatedEvent?.Invoke(this, FirmwarerStatus.DISPLAY_UPDATED);    // генерируем событие окончательного обновления дисплейной прошивки
                    UpdatedEvent?.Invoke(this, FirmwarerStatus.EEPROM_UPDATED); // генерируем событие окончательного обновления версии прошивки на принтере

                    serial.Close();
                    Thread.Sleep(1000);

                    // Для стабильности следующего обновления
                    serial.Open();
                    Thread.Sleep(1000);
                    serial.Close();

                    return (FirmwarerCode.SUCCESS, "");
                }
            }
            catch (Exception exeption) // если произошла непредвиденная ошибка
            {
                return (FirmwarerCode.UNKNOWN_ERROR, exeption.Message); // уходим
            }
            finally
            {
                if (serial != null) // если в процессе были инициализированы объекты
                {
                    if (serial.IsOpen)
                        serial.Close();
                }

                // освобождаем ресурсы
                firmwareStream?.Close();
                reader?.Close();
                babeldue?.Close();
                if (tempDir != null)  // если мы создали комунальную папку
                    if (Directory.Exists(tempDir))  // если она присутствует в системе
                        Directory.Delete(tempDir, true);    // удаляем её
            }
        }

        // информация о текущем состоянии прошивки
        private void UpdatedEventIfTicked(FirmwarerStatus state)
        {
            UpdatedEvent?.Invoke(this, state);
        }

        // ожидание ответа принтера
        private static (string, bool, List<string>) WaitForResponseWithLines(SerialPort serialPort, int timeout, string initialCommand)
        {
            bool timeoutElapsed = false; // переменная для отслеживания истечения времени таймаута

            List<char> lineBuffer = new();
            List<string> listReceivedLines = new();

            // Запускаем таймер для таймаута
            using System.Threading.Timer timer = new(_ => { timeoutElapsed = true; }, null, timeout * 1000, Timeout.Infinite);

            while (true)
            {
                if (serialPort.BytesToRead > 0)
                {
                    char receivedChar = (char)serialPort.ReadChar();
                    if (receivedChar == '\n')
                    {
                        string receivedLine = new string(lineBuffer.ToArray()); // Преобразуем буфер символов в строку
                        listReceivedLines.Add(receivedLine);

                        if (receivedLine.StartsWith(initialCommand))
                        {
                            // Удаляем начальную команду и пробелы и разрыв строки '\n' и '\r' для возврата полезных данных из строки
                            return (receivedLine[initialCommand.Length..].TrimEnd('\r', '\n'), false, null);  // Возвращаем результат и false (не истек таймаут)
                        }

                        lineBuffer.Clear(); // Очищаем буфер для следующей строки
                    }
                    else
                    {
                        lineBuffer.Add(receivedChar); // Добавляем символ в буфер
                    }
                }
                if (timeoutElapsed)
                {
                    return (null, timeoutElapsed, listReceivedLines); // timeOut return null and true
                }
            }
        }

        private static (string, bool) WaitForResponse(SerialPort serialPort, int timeout, string initialCommand)
        {
            bool timeoutElapsed = false; // переменная для отслеживания истечения времени таймаута

            List<char> lineBuffer = new();
            List<string> listReceivedLines = new();

            using System.Threading.Timer timer = new System.Threading.Timer(
            (_) => { timeoutElapsed = true; },
            null,
            timeout * 1000,
            Timeout.Infinite);

            while (true)
            {
                if (serialPort.BytesToRead > 0)
                {
                    char receivedChar = (char)serialPort.ReadChar();

                    if (receivedChar == '\n')
                    {
                        string receivedLine = new string(lineBuffer.ToArray()); // Преобразуем буфер символов в строку
                        listReceivedLines.Add(receivedLine);

                        if (receivedLine.StartsWith(initialCommand))
                        {
                            // Удаляем начальную команду и пробелы и разрыв строки '\n' и '\r' для возврата полезных данных из строки
                            return (receivedLine[initialCommand.Length..].TrimEnd('\r', '\n'), false);  // Возвращаем результат и false (не истек таймаут)
                        }

                        lineBuffer.Clear();
                    }
                    else
                    {
                        lineBuffer.Add(receivedChar);
                    }
                }
                if (timeoutElapsed)
                {
                    return (null, timeoutElapsed);
                }
            }
        }

        private static bool WaitForResponse(SerialPort serialPort, string response, int timeout)
        {
            bool timeoutElapsed = false; // переменная для отслеживания истечения времени таймаута
            List<char> lineBuffer = new();
            List<string> listReceivedLines = new();

            using System.Threading.Timer timer = new System.Threading.Timer(
            (_) => { timeoutElapsed = true; },
            null,
            timeout * 1000,
            Timeout.Infinite);

            while (true)
            {
                if (serialPort.BytesToRead > 0)
                {
                    char receivedChar = (char)serialPort.ReadChar();

                    if (receivedChar == '\n')
                    {
                        string receivedMessage = new string(lineBuffer.ToArray()).TrimEnd('\r', '\n');
                        listReceivedLines.Add(receivedMessage);
                        if (response.Equals(receivedMessage))
                        {
                            return true;
                        }
                        lineBuffer.Clear();
                    }
                    else
                    {
                        lineBuffer.Add(receivedChar);
                    }
                }
                if (timeoutElapsed)
                {
                    return false;
                }
            }
        }
    }
}
