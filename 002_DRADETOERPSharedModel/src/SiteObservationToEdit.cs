namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// Classe pour l'affichage des Observations du site
    /// </summary>
    public class SiteObservationToEdit
    {
        public int? Id { get; set; }
        public int? SiteId { get; set; }

        // Date de l'observation
        public DateTime DateObs { get; set; } = DateTime.Now;

        // Observation à completer
        public string Observation { get; set; } = string.Empty;

        // EmployeeId
        public int? UserId { get; set; }

        // Employee Fullname
        public string UserFullName { get; set; }
    }
}
