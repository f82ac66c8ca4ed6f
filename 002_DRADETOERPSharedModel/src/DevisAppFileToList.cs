/*
 * Wraps a company-wide or article file for choosing which files go with a devis, and tells bound
 * views of changes through PropertyChanged. Selection and merging are linked: clearing the
 * selection clears the merge, and both setters re-announce IsMergedPossible because it is derived
 * from them.
 */
using System.ComponentModel;

namespace DRADETO.ERP.Shared.Model;

public class DevisAppFileToList : ERPAppFileToList , INotifyPropertyChanged
{

    bool _isSelected = false;
    /// <summary>
    /// Always raises both notifications, even when the value is unchanged; when a merged file is
    /// deselected, IsMerged is cleared first, so listeners see IsMerged change before IsSelected.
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
    /// Notifies only on an actual change, so the cascade from IsSelected stays silent when the file
    /// was not merged.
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
    /// True only for a selected file whose extension carries the leading dot: ".PDF" and ".pdf"
    /// qualify, while "pdf" or a null extension do not.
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

    public DevisAppFileToList()
    { }

    public DevisAppFileToList(CompanyAppFileToList companyAppFile)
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
        // IsSelected is assigned before IsMerged so that the condition on the next line reads the
        // new selection.
        IsSelected = companyAppFile.IsDefaultDevis;
        IsMerged = IsSelected ? companyAppFile.IsMerged : false; // Si le doc n'est pas sélectionné il ne peut pas être mergé
    }

    public DevisAppFileToList(ArticleAppFileToList articleAppFile)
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
