namespace Taldevia
{
    using System;
    using PCL.Eventing.EventingTasks;

    /// <summary>
    /// Provides access to Taldevia APIs
    /// </summary>
    public partial class Api
    {

        /// <summary>
        /// Provides tracking information on the asynchronous task for acquiring one or more files from the print subsystem,
        /// batching them in a compressed .zip file, and returning them to the caller.
        /// </summary>
        public struct FileDownloadTaskHandle
        {
            internal EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// Represents MIME types a file.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum FileMimeType
        {
            /// <summary>
            /// Unknown mime type
            /// </summary>
            Unknown,

            /// <summary>
            /// MIME PDF Format. Most recognized format, supported by printers, scanners, email client,
            /// PC openers(Adobe Acrobat Reader) and smart phone.Text data embedded inside of a PDF is
            /// not searchable.Image based PDFs should be generated from scanner output.
            /// </summary>
            ApplicationPdf,

            /// <summary>
            /// MIME PDF Format. Most recognized format, supported by printers, scanners, email client,
            /// PC openers(Adobe Acrobat Reader) and smart phone.Is the PDF with Searchable Text. Text
            /// data embedded inside of a PDF can be searched.
            /// </summary>
            ApplicationPdfSearchable,

            /// <summary>
            /// MIME JPEG Format
            /// </summary>
            ImageJpg,

            /// <summary>
            /// MIME BMP Format
            /// </summary>
            ImageBmp,

            /// <summary>
            /// MIME TIFF Format
            /// </summary>
            ImageTiff,

            /// <summary>
            /// PNG image
            /// </summary>
            ImagePng,

            /// <summary>
            /// RTF format, supported by Word Document
            /// </summary>
            ApplicationRtf,

            /// <summary>
            /// UNICODE format
            /// </summary>
            TextUnicode,

            /// <summary>
            /// ANSI format
            /// </summary>
            TextAnsi,

            /// <summary>
            /// UTF8 format
            /// </summary>
            TextUtf8,

        }

        /// <summary>
        /// Provides tracking information on the asynchronous task for sending one or more files from the print subsystem,
        /// batching them in a compressed .zip file, and returning them to the caller.
        /// </summary>
        public struct FileSendToTaskHandle
        {
            internal EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// Represents types of supported file shortcuts.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum FileShortcutType
        {
            /// <summary>
            /// Unknown file shortcut
            /// </summary>
            Unknown,

            /// <summary>
            /// Email File Shortcut. Converting image files to individual JPEG images and emailing the
            /// files as attachment. Scanned documents have the email send.
            /// </summary>
            EmailJpg,

            /// <summary>
            /// Email File Shortcut. Converting image files to PDF and emailing the resulting PDF as
            /// attachment. The Pdf creation tool is chosen bases on the type of media scanned. Scanned
            /// documents have Image based PDF generated. Scanned photos have picture embedded into PDFs
            /// and saved.
            /// </summary>
            EmailPdf,

            /// <summary>
            /// File Shortcut. Saves any files or files discovered in the scan user interface
            /// dialogs
            /// </summary>
            EveryDayScan,

            /// <summary>
            /// Save File Shortcut. Converting PDF files to JPEG images based on preferences and saving
            /// files to a destination folder.
            /// </summary>
            SaveJpg,

            /// <summary>
            /// Save File Shortcut. Converting image files to PDF and saving the resulting PDF in the
            /// desired destination folder. The Pdf creation tool is chosen bases on the type of media
            /// scanned. Scanned documents have Image based PDF generated. Scanned photos have picture
            /// embedded into PDFs and saved.
            /// </summary>
            SavePdf,

            /// <summary>
            /// Save File Shortcut. Converting image files to plane text easing editing of information.
            /// </summary>
            SaveText,

            /// <summary>
            /// File Shortcut. Uploads file to web service
            /// </summary>
            SendCloud,

            /// <summary>
            /// User customized file shortcut.
            /// </summary>
            User,

        }

        /// <summary>
        /// Represents types of supported file shortcut variants.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum FileShortcutVarianceType
        {
            /// <summary>
            /// Unknown file shortcut variant
            /// </summary>
            Unknown,

            /// <summary>
            /// Variant on a file shortcut in which the user has changed a global shortcut value.
            /// </summary>
            Modified,

            /// <summary>
            /// Variant on a file shortcut in which a user has changed a global shortcut value only for
            /// that particular instance.
            /// </summary>
            ModifiedOneOff,

            /// <summary>
            /// Original (un-modified) built-in file shortcut.
            /// </summary>
            Original,

            /// <summary>
            /// Original built-in or previously-modified file shortcut where the user has changed one or
            /// more values for that variant instance only.
            /// </summary>
            OriginalOneOff,

            /// <summary>
            /// User-created file shortcut.
            /// </summary>
            User,

            /// <summary>
            /// Variant of a user-created file shortcut where the user has changed one or more values for
            /// that variant instance only.
            /// </summary>
            UserOneOff,

        }

        /// <summary>
        /// Provides information on the targeted application directive
        /// </summary>
        public enum HowType
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,

            /// <summary>
            /// Executes a specified executable from CD
            /// </summary>
            CdExe,

            /// <summary>
            /// Executes a specified executable via a shortcut placed on the user’s Desktop
            /// </summary>
            DesktopShortcut,

            /// <summary>
            /// Brings up a Toast message from the system tray
            /// </summary>
            DesktopToast,

            /// <summary>
            /// Directs download to the specified zip file and then runs the specified .exe in the
            /// expanded folder
            /// </summary>
            DxpLink,

            /// <summary>
            /// Executes a specified executable from an indicated folder location
            /// </summary>
            FolderExe,

            /// <summary>
            /// Installs a specified driver directly, injecting it into the native printing subsystem.
            /// </summary>
            PnpInf,

            /// <summary>
            /// Directs download to the specified zip file and then runs the specified runsetup.exe in the
            /// expanded folder
            /// </summary>
            SmvLink,

            /// <summary>
            /// Executes a specified executable via a shortcut placed on the user’s Start menu
            /// </summary>
            StartMenuShortcut,

            /// <summary>
            /// Targets a onecare homeworld customized UDC tile
            /// </summary>
            UdcTile,

            /// <summary>
            /// Targets eprint app
            /// </summary>
            HP123,

        }
        /// <summary>
        /// Provides tracking information on the asynchronous task for acquiring an image from a image source.
        /// </summary>
        public struct ImageAcquireTaskHandle
        {
            internal EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// Represents types of image item for use during an image acquisition operation.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum ImageItemType
        {
            /// <summary>
            /// Unknown item
            /// </summary>
            Unknown,

            /// <summary>
            /// Document item. Indicates that a scanned item should be processed as a document, receiving
            /// color, lighting, and resolution optimizations that are optimized for the detection and
            /// processing of text.
            /// </summary>
            Document,

            /// <summary>
            /// Photo item. Indicates that a scanned item should be processed as a photograph, receiving
            /// color, lighting, and resolution optimizations that are optimized for the quality of
            /// photographic images.
            /// </summary>
            Photo,

        }

        /// <summary>
        /// Represents MIME types for the acquired image.
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum ImageMimeType
        {
            /// <summary>
            /// Unknown mime type
            /// </summary>
            Unknown,

            /// <summary>
            /// Returns acquired images in PDF format in the application/pdf MIME encapsulation.
            /// </summary>
            ApplicationPdf,

            /// <summary>
            /// Returns acquired images in JPEG format in the image/jpeg MIME encapsulation.
            /// </summary>
            ImageJpg,

            /// <summary>
            /// Returns acquired images in Bitmap format in the image/bmp MIME encapsulation.
            /// </summary>
            ImageBmp,

            /// <summary>
            /// Returns acquired images in Tagged Image File Format in the image/tiff MIME encapsulation.
            /// </summary>
            ImageTiff,

            /// <summary>
            /// Returns acquired images in Poratble Network Graphics (PNG)
            /// in the image/png MIME encapsulation.
            /// </summary>
            ImagePng,

        }

        /// <summary>
        /// Represents types of image sources.
        ///
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum ImageSource
        {
            /// <summary>
            /// Unknown image source
            /// </summary>
            Unknown,

            /// <summary>
            /// Camera image source
            /// </summary>
            Camera,

            /// <summary>
            /// File image source. Uses files available on the computer as a virtual image source
            /// for provisioning.
            /// </summary>
            File,

        }

        /// <summary>
        /// Provides tracking information on the asynchronous task for printing
        /// </summary>
        public struct PrintBasicTaskHandle
        {
            internal EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// Represents types of print item for use during a print operation.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum PrintItemType
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,

            /// <summary>
            /// Print item represents a document print operation
            /// </summary>
            Document,

            /// <summary>
            /// Print item represents a "multi-up" photo print operation. "Multi" print operations shall
            /// be printed with a number "photos per page" defined in user configurable preferences. Z
            /// notation, if set true this operation will attempt print to a borderless media
            /// </summary>
            PhotoMulti,

            /// <summary>
            /// Print item represents a "single-up" photo print operation. "Single" print operation
            /// becomes one photo per page. Z notation, if set true this operation will attempt print to a
            /// borderless media
            /// </summary>
            PhotoSingle,

        }

        /// <summary>
        /// Represents MIME types for a print operation.
        ///
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum PrintMimeType
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,

            /// <summary>
            /// Document print operations
            /// </summary>
            ApplicationPdf,

            /// <summary>
            /// Photo print operations
            /// </summary>
            Image,

        }

        /// <summary>
        /// Represents types of print page sizes for use during a print operation.
        /// 
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum PrintPageSizeType
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,

            /// <summary>
            /// Use standard, full-size for print operation
            /// </summary>
            Full,

            /// <summary>
            /// 3.5 x 5&quot; printing
            /// </summary>
            Size3p5x5,

            /// <summary>
            /// 4 x 6&quot; printing
            /// </summary>
            Size4x6,

            /// <summary>
            /// 5 x 7&quot; printing
            /// </summary>
            Size5x7,

            /// <summary>
            /// 8 x 10&quot; printing
            /// </summary>
            Size8x10,

            /// <summary>
            /// 9 x 13 cm printing
            /// </summary>
            Size9x13Cm,

            /// <summary>
            /// 10 x 15 cm printing
            /// </summary>
            Size10x15Cm,

            /// <summary>
            /// 13 x 18 cm printing
            /// </summary>
            Size13x18Cm,

        }

        /// <summary>
        /// Represents types of print subsystem for use during a print operation.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum PrintSubsystemType
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,

            /// <summary>
            /// Internet print protocol
            /// </summary>
            Ipp,

            /// <summary>
            /// Printer's device command set
            /// </summary>
            Native,

        }

        /// <summary>
        /// Provides tracking information on the asynchronous task for acquiring an image from a scan subsystem.
        /// </summary>
        public struct ScanAcquireTaskHandle
        {
            internal EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// Represents types of scan color modes for use during a scan operation.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum ScanColorModeType
        {
            /// <summary>
            /// Unknown scan color mode
            /// </summary>
            Unknown,

            /// <summary>
            /// Scan color mode. Automatically identify items which need to be scanned in color with color
            /// processing.
            /// </summary>
            Auto,

            /// <summary>
            /// Scan color mode for: Coupon, Booklets, Single black text, Pecentages.
            /// </summary>
            BlackAndWhite,

            /// <summary>
            /// Scan color mode for: News paper, Post-it.
            /// </summary>
            Color,

            /// <summary>
            /// Scan color mode for: older news pictures, high contrast pictures, black board/white board
            /// etc.
            /// </summary>
            Grayscale,

            /// <summary>
            /// Image processing named halftoning; a mode in which printers mix dots or ink into the same
            /// tone on certain scanner models
            /// </summary>
            Halftone,

        }

        /// <summary>
        /// Represents types of scan items for use during a scan operation.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum ScanItemType
        {
            /// <summary>
            /// Unknown item
            /// </summary>
            Unknown,

            /// <summary>
            /// Document item. Indicates that a scanned item should be processed as a document, receiving
            /// color, lighting, and resolution optimizations that are optimized for the detection and
            /// processing of text.
            /// </summary>
            Document,

            /// <summary>
            /// Photo item. Indicates that a scanned item should be processed as a photograph, receiving
            /// color, lighting, and resolution optimizations that are optimized for the quality of
            /// photographic images.
            /// </summary>
            Photo,

        }

        /// <summary>
        /// Represents MIME types for a scanned media item.
        /// <para/>NOTE: Generated via code generation.
        /// </summary>
        public enum ScanMimeType
        {
            /// <summary>
            /// Unknown mime type
            /// </summary>
            Unknown,

            /// <summary>
            /// MIME PDF Format. Most recognized format, supported by printers, scanners, email clients,
            /// PC readers (Acrobat Reader) and smart phones. Text data embedded inside of a PDF is not
            /// searchable. Image based PDFs should be generated from scanner output.
            /// </summary>
            ApplicationPdf,

            /// <summary>
            /// MIME PDF Format. Most recognized format, supported by printers, scanners, email clients,
            /// PC readers (Acrobat Reader) and smart phones. Text data embedded inside of a PDF is not
            /// searchable. Image based PDFs should be generated from scanner output.
            /// </summary>
            ApplicationPdfSearchable,

            /// <summary>
            /// RTF format, supported by Word Document
            /// </summary>
            ApplicationRtf,

            /// <summary>
            /// MIME BMP Format
            /// </summary>
            ImageBmp,

            /// <summary>
            /// MIME JPEG Format
            /// </summary>
            ImageJpg,

            /// <summary>
            /// MIME PNG Format
            /// </summary>
            ImagePng,

            /// <summary>
            /// MIME TIFF Format
            /// </summary>
            ImageTiff,

            /// <summary>
            /// ANSI format
            /// </summary>
            TextAnsi,

            /// <summary>
            /// UNICODE format
            /// </summary>
            TextUnicode,

            /// <summary>
            /// UTF8 format
            /// </summary>
            TextUtf8,

        }

        /// <summary>
        /// Represents types of scan page sizes for use during a scan operation.
        ///
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum ScanPageSizeType
        {
            /// <summary>
            /// Unknown page size
            /// </summary>
            Unknown,

            /// <summary>
            /// A4 (210 x 297 mm)
            /// </summary>
            A4,

            /// <summary>
            /// Automatically determined by scanner. May be faster than Snap and Entire Area.
            /// </summary>
            Auto,

            /// <summary>
            /// Validate if Scan subsystem supports this, if not specified "Letter" as in standard use
            /// </summary>
            Custom,

            /// <summary>
            /// Entire area must be scanned, no checks and balance. Usually same as snap, however may have
            /// mode predictability and have an utility that would scan faster than snap.
            /// </summary>
            EntireArea,

            /// <summary>
            /// Extra long paper size
            /// </summary>
            ExtraLong,

            /// <summary>
            /// Legal paper size (8.5 x 14&quot;). Range also includes same accommodation that be done on
            /// flatbed to accommodate );Legal paper size
            /// </summary>
            Legal,

            /// <summary>
            /// Letter paper size (8.5 x 11&quot;)
            /// </summary>
            Letter,

            /// <summary>
            /// Scanning documents up to any custom length. It has to treat page size with length 1000mm
            /// </summary>
            Long,

            /// <summary>
            /// Approximately 4 x 6&quot; size
            /// </summary>
            Size4x6,

            /// <summary>
            /// Approximately 5 x 7&quot; size
            /// </summary>
            Size5x7,

            /// <summary>
            /// Approximately 8 x 10&quot; size
            /// </summary>
            Size8x10,

            /// <summary>
            /// Snap to edges of item being scanned.
            /// </summary>
            Snap,

        }

        /// <summary>
        /// Represents types of scan resolution (dots per inch) permissibile for use during a scan
        /// operation.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum ScanResolutionType
        {
            Unknown,
            /// <summary>
            /// 75 dpi
            /// </summary>
            Dpi75,

            /// <summary>
            /// 100 dpi
            /// </summary>
            Dpi100,

            /// <summary>
            /// 150 dpi
            /// </summary>
            Dpi150,

            /// <summary>
            /// 200 dpi
            /// </summary>
            Dpi200,

            /// <summary>
            /// 240 dpi
            /// </summary>
            Dpi240,

            /// <summary>
            /// 300 dpi
            /// </summary>
            Dpi300,

            /// <summary>
            /// 400 dpi
            /// </summary>
            Dpi400,

            /// <summary>
            /// 500 dpi
            /// </summary>
            Dpi500,

            /// <summary>
            /// 600 dpi
            /// </summary>
            Dpi600,

            /// <summary>
            /// 1200 dpi
            /// </summary>
            Dpi1200,

            /// <summary>
            /// 2400 dpi
            /// </summary>
            Dpi2400,

            /// <summary>
            /// 4800 dpi
            /// </summary>
            Dpi4800,

        }

        /// <summary>
        /// Represents types of supported scan shortcuts.
        ///
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum ScanShortcutType
        {
            /// <summary>
            /// Unknown scan shortcut
            /// </summary>
            Unknown,

            /// <summary>
            /// Email Scan Shortcut. Converting image files to individual JPEG images and emailing the
            /// files as attachment. Scanned documents have the email send.
            /// </summary>
            EmailJpg,

            /// <summary>
            /// Email Scan Shortcut. Converting image files to PDF and emailing the resulting PDF as
            /// attachment. The Pdf creation tool is chosen bases on the type of media scanned. Scanned
            /// documents have Image based PDF generated. Scanned photos have picture embedded into PDFs
            /// and saved.
            /// </summary>
            EmailPdf,

            /// <summary>
            /// Scan Shortcut. Saves any file or file discovered in the scan user interface dialogs
            /// </summary>
            EveryDayScan,

            /// <summary>
            /// Save Scan Shortcut. Converting image files to individual JPEG images and saving the files
            /// to destination folder. Scanned documents have the email send.
            /// </summary>
            SaveJpg,

            /// <summary>
            /// Save Scan Shortcut. Converting image files to PDF and saving the resulting PDF in the
            /// desired destination folder. The Pdf creation tool is chosen bases on the type of media
            /// scanned. Scanned documents have Image based PDF generated. Scanned photos have picture
            /// embedded into PDFs and saved.
            /// </summary>
            SavePdf,

            /// <summary>
            /// Save Scan Shortcut. Converting image files to plane text easing editing of information.
            /// </summary>
            SaveText,

            /// <summary>
            /// Scan Shortcut. Uploads file to web service
            /// </summary>
            SendCloud,

            /// <summary>
            /// User customized scan shortcut.
            /// </summary>
            User,

        }

        /// <summary>
        /// Represents types of supported scan shortcut variants.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum ScanShortcutVarianceType
        {
            /// <summary>
            /// Unknown scan shortcut variant
            /// </summary>
            Unknown,

            /// <summary>
            /// Variant on a scan shortcut in which the user has changed a global shortcut value.
            /// </summary>
            Modified,

            /// <summary>
            /// Variant on a scan shortcut in which a user has changed a global shortcut value only for
            /// that particular instance.
            /// </summary>
            ModifiedOneOff,

            /// <summary>
            /// Original (un-modified) built-in scan shortcut.
            /// </summary>
            Original,

            /// <summary>
            /// Original built-in or previously-modified scan shortcut where the user has changed one or
            /// more values for that variant instance only.
            /// </summary>
            OriginalOneOff,

            /// <summary>
            /// User-created scan shortcut.
            /// </summary>
            User,

            /// <summary>
            /// Variant of a user-created scan shortcut where the user has changed one or more values for
            /// that variant instance only.
            /// </summary>
            UserOneOff,

        }

        /// <summary>
        /// Represents types of scan sources for use during a scan operation.
        /// 
        /// <para/>
        /// NOTE: Generated via code generation.
        /// </summary>
        public enum ScanSourceType
        {
            /// <summary>
            /// Unknown scan source
            /// </summary>
            Unknown,

            /// <summary>
            /// Scanner with ADF Duplex support for book like media.
            /// </summary>
            AdfDuplexBook,

            /// <summary>
            /// Scanner with ADF Duplex support for tablet like media. Features an ADF scanner for
            /// capturing both sides simultaneously in high quality or duplex flatbed scanning
            /// </summary>
            AdfDuplexTablet,

            /// <summary>
            /// Scanner with ADF support
            /// </summary>
            AdfSimplex,

            /// <summary>
            /// Don't use ADF in the scanning device. If ADF is present, ignore it and do flatbed only
            /// </summary>
            Flatbed,

        }
        /// <summary>
        /// Provides tracking information on the asynchronous task for installing software.
        /// </summary>
        public struct SoftwareInstallTaskHandle
        {
            internal EventingTask InitiatedEventingTask;
        }

        /// <summary>
        /// Provides information on the targeted software installation directive
        /// </summary>
        public enum SoftwareInstallType
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,

            /// <summary>
            /// Launch a locally installed EXE
            /// </summary>
            Exe,

            /// <summary>
            /// Initiate a locally delivered MSI
            /// </summary>
            Msi,

        }

        /// <summary>
        /// Provides information on the targeted "why" application directive
        /// </summary>
        public enum WhyType
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,

            /// <summary>
            /// The customer needs to add a device topic added for a previously-discovered device
            /// </summary>
            AddDevice,

            /// <summary>
            /// The customer needs to install software
            /// </summary>
            AddSoftware,

            /// <summary>
            /// The customer needs to reconfigure an existing device
            /// </summary>
            ReconfigureDevice,

            /// <summary>
            /// The customer needs to log into a HomeWorld Application.
            /// </summary>
            StartApp,

            /// <summary>
            /// The customer needs to view and existing device at a very basic indicator level
            /// </summary>
            ViewDevice,

            /// <summary>
            /// The customer needs to diagnose a specific device error
            /// </summary>
            ViewDeviceError,

            /// <summary>
            /// The customer needs to see a low ink report
            /// </summary>
            ViewDeviceSupplies,

        }
    }
}
