/*
 * Declares the eErrorCode result codes: eNoErr is explicitly 0, and the rest count up in order,
 * eInvalidInput 1 through eFillupError 13.
 */
using EvvaLio;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace XMLExt
{
    public enum eErrorCode {  eNoErr = 0, eInvalidInput, eFileSaveError, eFileOpenError, eFileNotFound, eXmlNodeNotFound, eXmlAttribNotFound, eFolderAlreadyExist, eRenameFolderErr, eFileAlreadyExist, eRenameFileErr, eFileCopyError, eUserCancelled, eFillupError };

}
