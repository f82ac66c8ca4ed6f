/*
 * Wraps a company-wide or article file for choosing which files go with an invoice, and reports
 * changes to bound views through PropertyChanged. Selection drives merging: deselecting clears the
 * merge, and each setter re-announces IsMergedPossible because that value is computed from both.
 */
using System.ComponentModel;

namespace DRADETO.ERP.Shared.Model;

public class FactureAppFileToList : ERPAppFileToList, INotifyPropertyChanged
{

    bool _isSelected = false;
    /// <summary>
    /// Raises its notifications on every set, changed or not; deselecting a merged file first
    /// resets IsMerged, whose own notifications therefore arrive before this property's.
    /// </summary>
    public bool IsSelected
    {
        set
        {
            _isSelected = value;
            if (!IsSelected && IsMerged)
            {
                IsMerged = false;
            }
            RaisePropertyChanged(nameof(IsSelected));
            RaisePropertyChanged(nameof(IsMergedPossible));
        }
        get { return _isSelected; }
    }

    bool _isMerged;
    /// <summary>
    /// Only a real change triggers notifications, so a deselection of an unmerged file adds no
    /// IsMerged event.
    /// </summary>
    public bool IsMerged
    {
        set
        {
            if (_isMerged != value)
            {
                _isMerged = value;
                RaisePropertyChanged(nameof(IsMerged));
                RaisePropertyChanged(nameof(IsMergedPossible));
            }
        }
        get { return _isMerged; }
    }

    /// <summary>
    /// Requires a selected file with a dotted PDF extension in any letter case; an extension
    /// without the dot, or null, gives false.
    /// </summary>
    public bool IsMergedPossible
    {
        get
        {
            if (IsSelected == true && Extension != null && Extension.ToLower() == ".pdf")
            {
                return true;
            }
            return false;
        }
    }

    public int? Ordre { get; set; }


    public string FileRole { get; set; }

    public bool IsGeneral { get; set; }
    public bool IsArticle { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;
    void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public FactureAppFileToList()
    { }

    public FactureAppFileToList(CompanyAppFileToList companyAppFile)
    {
        Id = companyAppFile.Id;
        Size = companyAppFile.Size;
        CreatedDate = companyAppFile.CreatedDate;
        Extension = companyAppFile.Extension;
        Name = companyAppFile.Name;
        Comment = companyAppFile.Comment;
        FileType = companyAppFile.FileType;
        FileLinkType = companyAppFile.FileLinkType;
        IsGeneral = true;
        IsArticle = false;
        // The default-for-invoice flag sets the initial selection, and it is assigned before
        // IsMerged so the ternary below sees it.
        IsSelected = companyAppFile.IsDefaultFacture;
        IsMerged = IsSelected ? companyAppFile.IsMerged : false; // Si le doc n'est pas sélectionné il ne peut pas être mergé
    }

    public FactureAppFileToList(ArticleAppFileToList articleAppFile)
    {
        Id = articleAppFile.Id;
        Size = articleAppFile.Size;
        CreatedDate = articleAppFile.CreatedDate;
        Extension = articleAppFile.Extension;
        Name = articleAppFile.Name;
        Comment = articleAppFile.Comment;
        FileType = articleAppFile.FileType;
        FileLinkType = articleAppFile.FileLinkType;
        IsGeneral = false;  
        IsArticle = true;
        IsSelected = false;
        IsMerged = false; // Pas possible sur des fichiers d'article
    }
}
