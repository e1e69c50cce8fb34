/* Plain stand-in for the native GDIMetaLib.dll property panel so MetaControls runs here: it keeps
   each control handle's meta and data blocks and hands the data back; nothing is drawn. For Mono it
   also answers kernel32's LoadLibrary (mapped in MetaControls.dll.config), which is asked for this
   library only. Built by 010_MetaControls/MetaControls.csproj. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct Panel
{
	int iHandle;
	void* pMeta;
	int iMetaSize;
	void* pData;
	int iDataSize;
	struct Panel* pNext;
} Panel;

static Panel* s_pPanels = NULL;

static Panel* FindPanel(int iHandle)
{
	Panel* p;
	for (p = s_pPanels; p != NULL; p = p->pNext)
	{
		if (p->iHandle == iHandle)
			return p;
	}
	p = calloc(1, sizeof(Panel));
	p->iHandle = iHandle;
	p->pNext = s_pPanels;
	s_pPanels = p;
	return p;
}

/* Replaces a kept block by a copy of the given one. */
static void Keep(void** ppBlock, int* piSize, const void* pSrc, int iSize)
{
	free(*ppBlock);
	*ppBlock = NULL;
	*piSize = 0;
	if (pSrc != NULL && iSize > 0)
	{
		*ppBlock = malloc(iSize);
		memcpy(*ppBlock, pSrc, iSize);
		*piSize = iSize;
	}
}

void* LoadLibrary(const char* pszName)
{
	Dl_info info;
	if (strcasecmp(pszName, "GDIMetaLib.dll") != 0 || dladdr((void*)LoadLibrary, &info) == 0)
		return NULL;
	return dlopen(info.dli_fname, RTLD_LAZY);
}

/* A new window under this handle starts with an empty panel. */
void CreateWin32Class(int iHandle)
{
	Panel* p = FindPanel(iHandle);
	Keep(&p->pMeta, &p->iMetaSize, NULL, 0);
	Keep(&p->pData, &p->iDataSize, NULL, 0);
}

void CreateFromMeta(int iHandle, void* pMeta, int iSize)
{
	Panel* p = FindPanel(iHandle);
	Keep(&p->pMeta, &p->iMetaSize, pMeta, iSize);
}

void SetDataToControl(int iHandle, void* pData, int iSize)
{
	Panel* p = FindPanel(iHandle);
	Keep(&p->pData, &p->iDataSize, pData, iSize);
}

void CreateFromMetaData(int iHandle, void* pMeta, int iMetaSize, void* pData, int iDataSize)
{
	CreateFromMeta(iHandle, pMeta, iMetaSize);
	SetDataToControl(iHandle, pData, iDataSize);
}

/* The block stays the panel's own until the next change; NULL while it holds no data. */
void* GetDataFromControl(int iHandle, int* piSize)
{
	Panel* p = FindPanel(iHandle);
	*piSize = p->iDataSize;
	return p->pData;
}
